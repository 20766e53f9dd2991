/*
 * Declares settable task settings: a REST base address, user and client credentials, a token
 * endpoint, and a separate domain login plus a NetworkCredential.
 */
using System.Net;

namespace PrileTia.Utilidades.Generales.Interfaces
{
    public interface IParametrosTareas
    {
        #region Properties

        string uriBaseAddress { get; set; }

        string restUserName { get; set; }

        string restPassword { get; set; }

        string restAppClientId { get; set; }

        string restAppClientIdSecret { get; set; }

        string restTokenEndPoint { get; set; }

        string dominio { get; set; }

        string password { get; set; }

        string usuario { get; set; }

        /// <summary>
        /// Nothing in this interface keeps this credential in step with dominio, usuario and
        /// password.
        /// </summary>
        NetworkCredential CredencialesInterop { get; set; }
        #endregion
    }
}
