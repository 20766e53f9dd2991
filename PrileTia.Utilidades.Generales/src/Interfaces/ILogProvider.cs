using System;
using System.Threading.Tasks;

namespace PrileTia.Utilidades.Generales.Interfaces
{
    /// <summary>
    /// Interface ILogProvider
    /// </summary>
    public interface ILogProvider
    {
        /// <summary>
        /// Inicializas the log builder.
        /// </summary>
        /// <param name="mensaje">The mensaje.</param>
        void InicializaLogBuilder(string mensaje);

        /// <summary>
        /// Escribirs the information builder.
        /// </summary>
        /// <param name="mensaje">The mensaje.</param>
        void EscribirInfoBuilder(string mensaje);

        /// <summary>
        /// Escribirs the error builder.
        /// </summary>
        /// <param name="mensaje">The mensaje.</param>
        void EscribirErrorBuilder(string mensaje);

        /// <summary>
        /// Escribirs the error builder.
        /// </summary>
        /// <param name="cabecera">The cabecera.</param>
        /// <param name="ex">The ex.</param>
        /// <param name="snStackTrace">if set to <c>true</c> [sn stack trace].</param>
        void EscribirErrorBuilder(string cabecera, Exception ex, bool snStackTrace = true);

        /// <summary>
        /// Escribirs the mensaje cabecera builder.
        /// </summary>
        /// <param name="titulo">The titulo.</param>
        /// <param name="mensaje">The mensaje.</param>
        void EscribirMensajeCabeceraBuilder(string titulo, string mensaje);

        /// <summary>
        /// Escribirs the error builder.
        /// </summary>
        /// <param name="cabecera">The cabecera.</param>
        /// <param name="ex">The ex.</param>
        void EscribirErrorBuilder(string cabecera, Exception ex);

        /// <summary>
        /// Escribirs the information builder.
        /// </summary>
        /// <param name="mensaje">The mensaje.</param>
        /// <param name="rq">The rq.</param>
        /// <param name="addData">if set to <c>true</c> [add data].</param>
        /// <param name="objData">The object data.</param>
        void EscribirInfoBuilder(string mensaje, dynamic rq, bool addData = false, object objData = null);

        /// <summary>
        /// Agregars the mensaje log builder async.
        /// </summary>
        /// <param name="cabecera">The cabecera.</param>
        /// <param name="tipo">The tipo.</param>
        /// <param name="ex">The ex.</param>
        /// <param name="addData">if set to <c>true</c> [add data].</param>
        /// <param name="objData">The object data.</param>
        /// <returns></returns>
        Task<string> AgregarMensajeLogBuilderAsync(string cabecera, Type tipo, Exception ex = null, bool addData = false, object objData = null);

        /// <summary>
        /// Agregars the mensaje log builder.
        /// </summary>
        /// <param name="cabecera">The cabecera.</param>
        /// <param name="tipo">The tipo.</param>
        /// <param name="ex">The ex.</param>
        /// <param name="addData">if set to <c>true</c> [add data].</param>
        /// <param name="objData">The object data.</param>
        /// <param name="rq">The rq.</param>
        /// <returns></returns>
        string AgregarMensajeLogBuilder(string cabecera, Type tipo, Exception ex = null, bool addData = false, object objData = null, dynamic rq = null);
    }
}
