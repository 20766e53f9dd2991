/*
 * An error record that also carries file, sheet, rule, process and row.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class ErrorNivelRegistro : ErrorConverterDatatable
    {
        public string nombreArchivo { get; set; }
        public string nombreHoja { get; set; }
        public string regla { get; set; }
        public string proceso { get; set; }
        public int fila { get; set; }

        /// <summary>
        /// Equality uses only file, sheet, row and field name; message, rule and process are
        /// ignored. Two errors on the same cell therefore collapse to one entry in a HashSet or in
        /// Distinct.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ErrorNivelRegistro item = obj as ErrorNivelRegistro;
            if (item == null)
            {
                return false;
            }

            if (this.nombreArchivo == item.nombreArchivo &&
                this.nombreHoja == item.nombreHoja &&
                this.fila == item.fila &&
                this.nombreCampoError == item.nombreCampoError)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The hash joins the same four keys, so equal objects hash alike, e.g. "a.xlsx",
            // "Hoja1", 3, "campo" gives "a.xlsx|Hoja1|3|campo". A null string adds nothing to the
            // joined text.
            return (nombreArchivo + "|" + nombreHoja + "|" + fila + "|" + nombreCampoError).GetHashCode();
        }
    }
}
