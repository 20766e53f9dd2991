/*
 * A notification request whose constructor presets codRamo to 5. The virtual properties let
 * subclasses override them.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class SolicitarNotificacionDto
    {
        public SolicitarNotificacionDto()
        {
            codRamo = 5;
        }

        public virtual int codRamo { get; set; }
        public virtual long? nroformulario { get; set; }
        public virtual int codGrupoEndo { get; set; }
    }
}
