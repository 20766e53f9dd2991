/*
 * Holds a branch code and a business-line code.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class ParametrizacionVal
    {
        public ParametrizacionVal()
        { }

        public int cod_ramo { get; set; }
        public int cod_giro_negocio { get; set; }
    }
}
