/*
 * Copies a file to a destination, overwriting any existing file, optionally while impersonating
 * the given credentials. Failures are caught and returned as text instead of being thrown.
 */
using PrileTia.Utilidades.Generales.Seguridad.Auth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace PrileTia.Utilidades.Generales.Seguridad
{
    public class AdministracionArchivos
    {
        public static string CopiarArchivos(FileInfo archivoOrigen, FileInfo archvioDestino, NetworkCredential credenciales, bool usarInterpersonalizacion)
        {
            var result = string.Empty;

            try
            {
                // Impersonation happens only when the flag is set and credentials are supplied.
                // Otherwise the copy runs under the current identity, even if the flag is true.
                if (usarInterpersonalizacion && credenciales != null)
                {
                    using (Impersonation impersonator = new Impersonation(credenciales.Domain, credenciales.UserName, credenciales.Password, ImpersonationLevel.Delegation))
                    {
                        archivoOrigen.CopyTo(archvioDestino.FullName, true);
                    }
                }
                else
                {
                    archivoOrigen.CopyTo(archvioDestino.FullName, true);
                }
            }
            catch (Exception exc)
            {
                // An empty return means success. A non-empty return carries the exception type and
                // message, so callers must check the string rather than catch.
                result = string.Format("Error :  Tipo {0} Mensaje {1} ", exc.GetType(), exc.Message);
            }

            return result;
        }
    }
}
