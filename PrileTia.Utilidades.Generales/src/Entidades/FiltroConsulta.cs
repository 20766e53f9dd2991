/*
 * One query filter: table alias, field, value and type, all held as plain strings.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class FiltroConsulta
    {
        public FiltroConsulta()
        {
        }

        public string aliasTabla { get; set; }
        public string campo { get; set; }
        public string valor { get; set; }
        public string tipo { get; set; }
    }
}
