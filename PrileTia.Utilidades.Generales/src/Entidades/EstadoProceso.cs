/*
 * The outcome of one process: a success flag, a message and an optional code.
 */
using System;
using Newtonsoft.Json;

namespace PrileTia.Utilidades.Generales.Entidades
{
    public class EstadoProceso
    {
        /// <summary>
        /// Stamps local time at creation.
        /// </summary>
        public EstadoProceso()
        {
            fecha = DateTime.Now;
        }

        public bool procesadoExitoso { get; set; }
        public string mensaje { get; set; }
        public long? codigoSise { get; set; }

        /// <summary>
        /// Json.NET leaves codError and fecha out of serialized output, so the JSON holds only the
        /// flag, message and code.
        /// </summary>
        [JsonIgnore]
        public string codError { get; set; }

        [JsonIgnore]
        public DateTime? fecha { get; set; }
    }
}
