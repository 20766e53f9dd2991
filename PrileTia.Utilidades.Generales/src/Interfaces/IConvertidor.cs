namespace PrileTia.Utilidades.Generales.Interfaces
{
    /// <summary>
    /// Interface IConvertidor
    /// </summary>
    public interface IConvertidor
    {
        /// <summary>
        /// Convertirs this instance.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T Convertir<T>() where T: class;
    }
}
