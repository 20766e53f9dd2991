/*
 * Holds a validation result flag that defaults to false.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class ParametrizacionResultadoVal
    {
        public ParametrizacionResultadoVal()
        {
            acomulaColectivo = false;
        }

        public bool acomulaColectivo { get; set; }
    }
}
