namespace PrileTia.Utilidades.Generales.Interfaces
{
    /// <summary>
    /// Interface IErrorConverterDataTable
    /// </summary>
    public interface IErrorConverterDataTable
    {
        /// <summary>
        /// Sets the campo error.
        /// </summary>
        /// <param name="valor">The valor.</param>
        void SetCampoError(string valor);

        /// <summary>
        /// Sets the data campo.
        /// </summary>
        /// <param name="valor">The valor.</param>
        void SetDataCampo(string valor);

        /// <summary>
        /// Sets the data registro.
        /// </summary>
        /// <param name="valor">The valor.</param>
        void SetDataRegistro(string valor);

        /// <summary>
        /// Sets the mensaje error.
        /// </summary>
        /// <param name="valor">The valor.</param>
        void SetMensajeError(string valor);
    }
}
