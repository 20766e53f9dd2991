/*
 * Holds one table's query settings: entity type, name, alias, the attribute type that selects
 * fields, and root and all-fields flags that start false.
 */
using System;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    public class TablasCriterios
    {
        public TablasCriterios() {
            isRoot = false;
            mostrarTodosCampos = false;
        }
        public Type tipoTabla { get; set; }
        public Type tipoAtributoSelect { get; set; }
        public string tabla { get; set; }
        public string alias { get; set; }
        public bool isRoot { get; set; }
        public bool mostrarTodosCampos { get; set;}
    }
}
