namespace PrileTia.Utilidades.Generales.Entidades.Http.Rest.Modelos
{
    /// <summary>
    /// Indica si se requiere obtener un token nuevo o utilizar uno que
    /// se ha almacenado en memoria.
    /// </summary>
    public enum EstadoEnviarToken
    {
        /// <summary>
        /// Indica que se debe utilizar el Token actual y validar si requiere actualizarse.
        /// </summary>
        ACTUAL,

        /// <summary>
        /// Indica que se debe obtener un token nuevo.
        /// </summary>
        NUEVO,

        /// <summary>
        /// Indica que se debe obtener un token refresco.
        /// </summary>
        REFRESH
    };
}
