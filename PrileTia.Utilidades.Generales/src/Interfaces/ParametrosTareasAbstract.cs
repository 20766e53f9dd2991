/*
 * Abstract base for IParametrosTareas holding settable REST connection data (base address, user,
 * password, client id and secret, token endpoint), domain login fields, and a NetworkCredential
 * that starts as null until a caller assigns it.
 */
using System.Net;

namespace PrileTia.Utilidades.Generales.Interfaces
{
    public abstract class ParametrosTareasAbstract : IParametrosTareas
    {
        public ParametrosTareasAbstract()
        {
            CredencialesInterop = null;
        }

        public string uriBaseAddress { get; set; }

        public string restUserName { get; set; }

        public string restPassword { get; set; }

        public string restAppClientId { get; set; }

        public string restAppClientIdSecret { get; set; }

        public string restTokenEndPoint { get; set; }

        public string dominio { get; set; }

        public string password { get; set; }

        public string usuario { get; set; }

        public NetworkCredential CredencialesInterop { get; set; }
    }
}
