/*
 * Holds an error code and its description as two settable strings.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class DetalleError
    {
        public string codigo_error { get;set; }
        public string descripcion_error { get; set; }
    }
}
