using System;
using System.Threading.Tasks;
using PrileTia.Utilidades.Generales.Entidades.Http.Rest.Modelos;

namespace PrileTia.Utilidades.Generales.Interfaces
{

    /// <summary>
    /// The overload without endpoint or credentials presumably relies on the Credenciales property.
    /// </summary>
    public interface ITokenProviderBehavior
    {
        /// <summary>
        /// Settable credentials used by the token request.
        /// </summary>
        CredencialesRest Credenciales { get; set; }
        /// <summary>
        /// Obtains a security token using the specified scope and the client's default credentials.
        /// </summary>
        /// <param name="tokenEndPoint">The token end point where to request for an access token</param>
        /// <param name="credenciales">Rest credentials definition to be used to request for an access token</param>
        /// <param name="currentToken">TokenBase instance containing current token request</param>
        Task<TokenBase> GetAccessTokenBuild(Uri tokenEndPoint, CredencialesRest credenciales, TokenBase currentToken);

        /// <summary>
        /// Obtains a security token using the specified scope and the client's default credentials.
        /// </summary>
        /// <param name="currentToken">TokenBase instance containing current token request</param>
        Task<TokenBase> GetAccessTokenBuild(TokenBase currentToken);

    }
}
