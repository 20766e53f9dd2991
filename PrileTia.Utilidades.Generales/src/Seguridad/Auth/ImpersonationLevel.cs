using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Security.Principal;

namespace PrileTia.Utilidades.Generales.Seguridad.Auth
{
    /// <summary>
    /// Enum ImpersonationLevel
    /// </summary>
    public enum ImpersonationLevel
    {
        /// <summary>
        /// The anonymous
        /// </summary>
        Anonymous,
        /// <summary>
        /// The identification
        /// </summary>
        Identification,
        /// <summary>
        /// The impersonation
        /// </summary>
        Impersonation,
        /// <summary>
        /// The delegation
        /// </summary>
        Delegation

    }
}
