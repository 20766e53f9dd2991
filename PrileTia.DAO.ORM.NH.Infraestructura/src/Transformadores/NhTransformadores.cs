/*
 * Provides one shared NHibernate result transformer that turns each result row into an
 * ExpandoObject. Each column is keyed by its alias, e.g. values [5, "x"] with aliases ["Id",
 * "Nombre"] give an object with Id = 5 and Nombre = "x". Columns without an alias are left out,
 * and the list step returns the collection unchanged.
 */
using NHibernate.Transform;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Transformadores
{
    public class NhTransformadores
    {
        /// <summary>
        /// One instance serves all queries; it keeps no state, since each row builds its own
        /// object.
        /// </summary>
        public static readonly IResultTransformer
            ExpandoObject;
        static NhTransformadores()
        {
            ExpandoObject =
                new ExpandoObjectResultSetTransformer();
        }
    }

    class ExpandoObjectResultSetTransformer 
        : IResultTransformer
    {
        public IList TransformList(IList collection)
        {
            return collection;
        }

        public object TransformTuple(object[] tuple,
            string[] aliases)
        {
            // Using ExpandoObject through its dictionary interface lets members be added by
            // runtime name.
            IDictionary<string, object?>
                expandoObject = new ExpandoObject();

            for (int columnIndex = 0;
                columnIndex < tuple.Length;
                columnIndex++)
            {
                string? columnAlias =
                    aliases[columnIndex];
                if (columnAlias != null)
                    expandoObject[columnAlias] =
                        tuple[columnIndex];
            }
            return expandoObject;
        }
    }
}
