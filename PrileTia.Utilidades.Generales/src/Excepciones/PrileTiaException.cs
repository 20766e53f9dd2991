/*
 * An exception type that writes itself to the Event Log as soon as it is constructed. It does this
 * by calling LogEvento with an origin, the message, an optional type and an exception. Because
 * LogEvento swallows its own failures, a logging problem never replaces the exception being
 * created. Static helpers log directly and walk inner-exception chains to the innermost one.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using PrileTia.Utilidades.Generales.Enumeraciones;

namespace PrileTia.Utilidades.Generales.Excepciones
{
    /// <summary>
    /// Every constructor forwards to the base constructor of the same form, so construction logs
    /// through the base class.
    /// </summary>
    [Serializable()]
	public class PrileTiaRegNegException : PrileTiaException
	{
        public PrileTiaRegNegException(string mensaje)
            : base(mensaje) { }

        public PrileTiaRegNegException(string mensaje, Exception e)
            : base(mensaje, e) { }

        public PrileTiaRegNegException(string origenParametro, string mensaje, Exception e)
            : base(origenParametro, mensaje, e) { }

        public PrileTiaRegNegException(string origenParametro, string mensaje, TIPOSMENSAJELOG tipoMensaje, Exception e)
            : base(origenParametro, mensaje, tipoMensaje, e) { }
    }

	[Serializable()]
    public class PrileTiaException : Exception
    {
        public PrileTiaException(string mensaje)
            : base(mensaje) 
        {
            // Logged under origin "PrileTia.Net" as Error, with this exception attached for its
            // stack trace.
            this.RegistrarExcepcionEventLog(mensaje);
        }

        /// <summary>
        /// Logs the inner exception e rather than this instance, so the entry shows e's stack
        /// trace.
        /// </summary>
        public PrileTiaException(string mensaje, Exception e)
            : base(mensaje, e) 
        {
            RegistrarExcepcionEventLog("PrileTia.Net", mensaje, TIPOSMENSAJELOG.Error, e);
        }

        /// <summary>
        /// Goes through the three-argument helper, which always writes as Error.
        /// </summary>
        public PrileTiaException(string origenParametro, string mensaje, Exception e)
            : base(mensaje, e) 
        {
            RegistrarExcepcionEventLog(origenParametro, mensaje, e);
        }

        public PrileTiaException(string origenParametro, string mensaje, TIPOSMENSAJELOG tipoMensaje, Exception e)
            : base(mensaje, e)
        {
            RegistrarExcepcionEventLog(origenParametro, mensaje, tipoMensaje, e);
        }

        /// <summary>
        /// Deserialization logs again. The text is info.ToString(), the SerializationInfo object's
        /// string form, not the restored message.
        /// </summary>
        [SecurityCritical]
        protected PrileTiaException(SerializationInfo info, StreamingContext context)
            : base(info, context) 
        {
            this.RegistrarExcepcionEventLog(info.ToString());
        }

        #region Metodos

        private void RegistrarExcepcionEventLog(string mensajeError)
        {
            LogEvento eventLog = new LogEvento();
            eventLog.EscribirLogEventos("PrileTia.Net", mensajeError, TIPOSMENSAJELOG.Error, this);
        }

        /// <summary>
        /// A null exception selects the overload that attaches none; both paths write as Error.
        /// </summary>
        public static void RegistrarExcepcionEventLog(string origenParametro, string mensajeParametro, Exception excepcionParametro)
        {
            LogEvento eventLog = new LogEvento();
            if (excepcionParametro == null)
            {
                eventLog.EscribirLogEventos(origenParametro, mensajeParametro);
            }
            else
            {
                eventLog.EscribirLogEventos(origenParametro, mensajeParametro, excepcionParametro);
            }
        }

        /// <summary>
        /// Passes a null exception straight through, which Mensaje formats with an empty stack
        /// trace.
        /// </summary>
        public static void RegistrarExcepcionEventLog(string origenParametro, string mensajeParametro, TIPOSMENSAJELOG tipoMensaje, Exception excepcionParametro)
        {
            LogEvento eventLog = new LogEvento();
            eventLog.EscribirLogEventos(origenParametro, mensajeParametro, tipoMensaje, excepcionParametro);
        }

        /// <summary>
        /// Gives the innermost message and throws ArgumentNullException for null, through
        /// ObtenerUltimaExcepcion.
        /// </summary>
        public static string ObtenerMensajeExcepcion(Exception appException)
        {
            return ObtenerUltimaExcepcion(appException).Message;
        }

        #region ExcepcionesInternas

        /// <summary>
        /// Recorre cada una de las excepciones anidadas para devolver la última excepción de dicha secuencia, para que el error no se vaya muy contaminado y pueda mostrarse un mensaje entendible.
        /// </summary>
        /// <param name="e">Excepción a consultarse.</param>
        /// <returns>La excepcion que no posee excepciones internas.</returns>
        public static Exception ObtenerUltimaExcepcion(Exception e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Example: A with inner B, B with inner C returns C; an exception with no inner one
            // returns itself.
            while (e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e;
        }

        /// <summary>
        /// Performs the same walk as ObtenerUltimaExcepcion, so it also returns the innermost
        /// exception. A null argument fails on the first InnerException access with
        /// NullReferenceException.
        /// </summary>
        public static Exception ObtenerPrimeraExcepcion(Exception e)
        {
            Exception retorno = e;

            while (retorno.InnerException != null)
            {
                retorno = retorno.InnerException;
            }

            return retorno;
        }

        #endregion ExcepcionesInternas

        #endregion Metodos 
    }
}
