namespace PrileTia.Utilidades.Generales.Interfaces
{
    /// <summary>
    /// Interface IParametrosTitulosExportacion
    /// </summary>
    public interface IParametrosTitulosExportacion
    {
        /// <summary>
        /// Gets or sets the titulo.
        /// </summary>
        /// <value>The titulo.</value>
        string titulo { get; set; }

        /// <summary>
        /// Gets or sets the descripcion.
        /// </summary>
        /// <value>The descripcion.</value>
        string descripcion { get; set; }
    }
}
