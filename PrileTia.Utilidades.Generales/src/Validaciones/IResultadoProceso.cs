namespace PrileTia.Utilidades.Generales.Validaciones
{
    using PrileTia.Utilidades.Generales.Enumeraciones;
    /// <summary>
    /// Interface IResultadoProceso
    /// </summary>
    public interface IResultadoProceso
    {
        /// <summary>
        /// Gets or sets the mensaje.
        /// </summary>
        /// <value>The mensaje.</value>
        string mensaje { get; set; }

        /// <summary>
        /// Gets or sets the estado.
        /// </summary>
        /// <value>The estado.</value>
        SEVERIDAD_ERROR estado { get; set; }

        /// <summary>
        /// Gets or sets the regla.
        /// </summary>
        /// <value>The regla.</value>
        string regla { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        string data { get; set; }
    }
}
