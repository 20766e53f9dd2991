namespace PrileTia.Utilidades.Generales.Interfaces
{
    /// <summary>
    /// Interface IFormatosExportacionBehavior
    /// </summary>
    public interface IFormatosExportacionBehavior
    {
        /// <summary>
        /// Exportars the archivo.
        /// </summary>
        /// <param name="Parametros">The parametros.</param>
        /// <returns></returns>
        string ExportarArchivo(IParametrosAppExportacion Parametros);
    }
}
