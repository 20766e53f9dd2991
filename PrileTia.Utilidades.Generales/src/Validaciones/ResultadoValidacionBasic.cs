/*
 * Basic IResultadoProceso result. Validar fills estado, mensaje and regla. recargarObjecto starts
 * false and data is free text, neither set by the engine.
 */
using PrileTia.Utilidades.Generales.Enumeraciones;

namespace PrileTia.Utilidades.Generales.Validaciones
{
    public class ResultadoValidacionBasic : IResultadoProceso
    {
        public ResultadoValidacionBasic() {
            recargarObjecto = false;
        }

        public string mensaje { get; set; }
        public SEVERIDAD_ERROR estado { get; set; }
        public string regla { get; set; }
        public bool recargarObjecto { get; set; }
        public string data { get; set; }
    }
}
