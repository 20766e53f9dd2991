using System.Collections.Generic;

namespace PrileTia.Utilidades.Generales.Interfaces
{
    /// <summary>
    /// Interface IParametrosAppExportacion
    /// </summary>
    public interface IParametrosAppExportacion
    {
        /// <summary>
        /// Gets or sets the parametros hojas.
        /// </summary>
        /// <value>The parametros hojas.</value>
        IEnumerable<IParametrosDataExportacion> parametrosHojas { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [salvar en archivo].
        /// </summary>
        /// <value><c>true</c> if [salvar en archivo]; otherwise, <c>false</c>.</value>
        bool salvarEnArchivo { get; set; }

        /// <summary>
        /// Gets or sets the ruta archivo salvar.
        /// </summary>
        /// <value>The ruta archivo salvar.</value>
        string rutaArchivoSalvar { get; set; }
    }
}
