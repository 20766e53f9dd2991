namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces
{
    public interface IClient<out Tkey>
    {
        /// <summary>
        /// Unique Id is required to be able to validate client credentials
        /// </summary>
        Tkey Id { get; }

        /// <summary>
        /// A protected resource a client has access to
        /// </summary>
        string Secret { get; set; }

        /// <summary>
        /// A name to refer to the client
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Application type being security library will be useful to enforce custom rules for example
        /// ApplicationTypes.JavaScript won't have client secret
        /// </summary>
        int ApplicationType { get; set; }

        bool Active { get; set; }

        /// <summary>
        /// Integer counterpart to Active; nothing here keeps the two in sync.
        /// </summary>
        int iActive { get; set; }

        /// <summary>
        /// Nullable, so a client may leave the lifetime unset.
        /// </summary>
        int? RefreshTokenLifeTime { get; set; }
        
        bool AllowFlowCode { get; set; }

        bool AllowFlowPassword { get; set; }

        /// <summary>
        /// Integer forms of the flow flags sit beside the bool ones; callers must keep both in
        /// agreement.
        /// </summary>
        int iAllowFlowCode { get; set; }

        int iAllowFlowPassword { get; set; }

        int iRequireStatusCode { get; set; }

        int? iAllowRefreshToken { get; set; }

        /// <summary>
        ///  access token expiration time (Minutes)
        ///  The default lifetime for an access token, used in case 
        ///  OAUTH authentication server for the repository
        ///  https://www.pingidentity.com/documentation/pingfederate/sdk/org/sourceid/oauth20/token/OAuthToken.html
        /// </summary>
        int? AccessTokeLifeTime { get; set; }

        /// <summary>
        ///  The default lifetime for an authorization code, 
        ///  used in case OAUTH authentication server for the repository
        ///  https://www.pingidentity.com/documentation/pingfederate/sdk/org/sourceid/oauth20/token/OAuthToken.html
        /// </summary>
        int? AuthCodeLifeTime { get; set; }

        /// <summary>
        /// Paired with iRequireStatusCode in the same way as the other bool and int flags.
        /// </summary>
        bool RequireStatusCode { get; set; }
    }
}
