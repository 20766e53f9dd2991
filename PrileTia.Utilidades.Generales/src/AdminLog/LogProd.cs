/*
 * Collects the lines of one log entry in the instance's StringBuilder and writes the text through
 * log4net when AgregarMensajeLogBuilder runs, which then empties the buffer for the next entry.
 * The Escribir methods only append, and InicializaLogBuilder throws away whatever was written
 * since the last write. The static helpers use a fresh instance or log straight to the LogProd
 * logger, so they share no buffered lines with any other instance.
 */
using log4net;
using Newtonsoft.Json;
using PrileTia.Utilidades.Generales.Interfaces;
using System;
using System.Text;
using System.Threading.Tasks;

namespace PrileTia.Utilidades.AdminLog
{
    /// <summary>
    /// Builds a log entry line by line and writes it through log4net, to the logger of the given
    /// type: as an error when an exception is given, as information otherwise.
    /// </summary>
    public class LogProd : ILogProvider
    {
        private readonly StringBuilder _mensaje = new StringBuilder();

        public void InicializaLogBuilder(string mensaje)
        {
            _mensaje.Clear();
            _mensaje.AppendLine(mensaje);
        }

        public void EscribirInfoBuilder(string mensaje)
        {
            _mensaje.AppendLine(mensaje);
        }

        public void EscribirErrorBuilder(string mensaje)
        {
            _mensaje.AppendLine("ERROR: " + mensaje);
        }

        public void EscribirErrorBuilder(string cabecera, Exception ex, bool snStackTrace = true)
        {
            // With snStackTrace false, cabecera Pago and an InvalidOperationException whose
            // message is x, this gives the line ERROR: Pago System.InvalidOperationException: x.
            // With true, ToString adds the message and the stack trace.
            EscribirErrorBuilder(string.Format("{0} {1}: {2}", cabecera, ex.GetType(), snStackTrace ? ex.ToString() : ex.Message));
        }

        public void EscribirMensajeCabeceraBuilder(string titulo, string mensaje)
        {
            _mensaje.AppendLine(string.Format("[{0}] {1}", titulo, mensaje));
        }

        /// <summary>
        /// A two-argument call binds here rather than to the overload with a default, and it always
        /// includes the stack trace.
        /// </summary>
        public void EscribirErrorBuilder(string cabecera, Exception ex)
        {
            EscribirErrorBuilder(cabecera, ex, true);
        }

        public void EscribirInfoBuilder(string mensaje, dynamic rq, bool addData = false, object objData = null)
        {
            EscribirInfoBuilder(mensaje);
            if (rq != null)
                EscribirInfoBuilder("Request: " + Convert.ToString((object)rq));
            if (addData && objData != null)
                EscribirInfoBuilder("Data: " + JsonConvert.SerializeObject(objData));
        }

        public Task<string> AgregarMensajeLogBuilderAsync(string cabecera, Type tipo, Exception ex = null, bool addData = false, object objData = null)
        {
            return Task.Run(() => AgregarMensajeLogBuilder(cabecera, tipo, ex, addData, objData));
        }

        public string AgregarMensajeLogBuilder(string cabecera, Type tipo, Exception ex = null, bool addData = false, object objData = null, dynamic rq = null)
        {
            // The cast makes the call bind statically. The entry ends up in the order header,
            // request, data, then the ERROR line when ex is given.
            EscribirInfoBuilder(cabecera, (object)rq, addData, objData);
            if (ex != null)
                EscribirErrorBuilder(cabecera, ex);

            string texto = _mensaje.ToString();
            _mensaje.Clear();

            // A null tipo falls back to the LogProd logger.
            ILog log = LogManager.GetLogger(tipo ?? typeof(LogProd));
            if (ex != null)
                log.Error(texto);
            else
                log.Info(texto);
            return texto;
        }

        public static string AgregarMensajeLog(string cabecera, Type tipo, object objData, Exception ex = null, bool addData = false)
        {
            return new LogProd().AgregarMensajeLogBuilder(cabecera, tipo, ex, addData, objData);
        }

        public static void EscribirInfo(string mensaje, object objData)
        {
            // The JSON follows mensaje with no separator, so Pago: and an object with a = 1 give
            // Pago:{"a":1}.
            EscribirInfo(mensaje + JsonConvert.SerializeObject(objData));
        }

        public static void EscribirInfo(string mensaje)
        {
            LogManager.GetLogger(typeof(LogProd)).Info(mensaje);
        }
    }
}
