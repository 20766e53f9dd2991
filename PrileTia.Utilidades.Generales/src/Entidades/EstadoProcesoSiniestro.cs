/*
 * Extends the process outcome with fiscal year, claim, order and authorization numbers.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class EstadoProcesoSiniestro : EstadoProceso
    {
        public int aaaa_ejercicio { get; set; }
        public long nro_stro { get; set; }
        public long nro_op { get; set; }
        public long nro_aut_tec { get; set; }
    }
}
