/*
 * The result of mapping one source field to a class property: it starts as a success with an empty
 * error and no PropertyInfo.
 */
using System.Reflection;

namespace PrileTia.Utilidades.Generales.Entidades
{
    public class MappingClass
    {
        public MappingClass()
        {
            mapOk = true;
            error = string.Empty;
            infoCampo = null;
        }

        public string campoMap { get; set; }
        public string campoClass { get; set; }
        public bool mapOk { get; set; }
        public string error { get; set; }
        public PropertyInfo infoCampo { get; set; }

        public string campoMapOriginal { get; set; }
    }
}
