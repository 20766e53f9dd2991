namespace PrileTia.Utilidades.Generales.Interfaces
{
    /// <summary>
    /// Interface IRegistroArchivo
    /// </summary>
    public interface IRegistroArchivo
    {
        /// <summary>
        /// Gets or sets the estado registro identifier.
        /// </summary>
        /// <value>The estado registro identifier.</value>
        int estadoRegistroId { get; set; }
        /// <summary>
        /// Gets or sets the nro fila.
        /// </summary>
        /// <value>The nro fila.</value>
        int nroFila { get; set; }

        /// <summary>
        /// Sets the numero fila.
        /// </summary>
        /// <param name="valor">The valor.</param>
        void SetNroFila(int valor);

        /// <summary>
        /// Gets the numero fila.
        /// </summary>
        int GetNroFila();
    }
}
