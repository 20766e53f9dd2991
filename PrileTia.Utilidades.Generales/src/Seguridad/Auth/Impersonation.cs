/*
 * Logs on with the given credentials and duplicates the resulting token at the requested level. It
 * then closes the logon token and impersonates with the duplicate until Dispose, which undoes the
 * impersonation and then closes the duplicate. A failed logon or duplication throws
 * ApplicationException carrying the Win32 error code, and no impersonation starts.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace PrileTia.Utilidades.Generales.Seguridad.Auth
{
    /// <summary>
    /// Runs the code inside its using block as another Windows user (advapi32 logon); the
    /// impersonation ends on Dispose. Windows only.
    /// </summary>
    public class Impersonation : IDisposable
    {
        /// <summary>
        /// With this logon type the new credentials are used only for outbound network access; the
        /// local identity stays the same.
        /// </summary>
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        private readonly IntPtr _token;
        private readonly WindowsImpersonationContext _context;

        public Impersonation(string domain, string user, string password, ImpersonationLevel level)
        {
            IntPtr token, duplicado;
            if (!LogonUser(user, domain, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out token))
                throw new ApplicationException(string.Format("No fue posible autenticar el usuario {0}\\{1}, error {2}", domain, user, Marshal.GetLastWin32Error()));

            try
            {
                if (!DuplicateToken(token, (int)level, out duplicado))
                    throw new ApplicationException(string.Format("No fue posible duplicar el token, error {0}", Marshal.GetLastWin32Error()));
            }
            finally
            {
                // Runs whether duplication succeeds or not, so only the duplicate handle outlives
                // the constructor.
                CloseHandle(token);
            }

            _token = duplicado;
            _context = WindowsIdentity.Impersonate(duplicado);
        }

        public void Dispose()
        {
            // Undo comes before closing the token that the impersonation runs with.
            _context.Undo();
            _context.Dispose();
            CloseHandle(_token);
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateToken(IntPtr token, int impersonationLevel, out IntPtr duplicado);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
