/*
 * A mutable record of one field-level error that satisfies IErrorConverterDataTable. Each Set
 * method only assigns its matching property, so code holding the interface can fill the record.
 * severidadError has no Set method and is assigned through its property.
 */
using PrileTia.Utilidades.Generales.Interfaces;

namespace PrileTia.Utilidades.Generales.Entidades
{
    public class ErrorConverterDatatable : IErrorConverterDataTable
    {
        public string nombreCampoError { get; set; }
        public string dataCampo { get; set; }
        public string dataRegistro { get; set; }
        public string mensajeError { get; set; }
        public int severidadError { get; set; }

        public void SetCampoError(string valor)
        {
            this.nombreCampoError = valor;
        }

        public void SetDataRegistro(string valor)
        {
            dataRegistro = valor;
        }

        public void SetDataCampo(string valor)
        {
            dataCampo = valor;
        }

        public void SetMensajeError(string valor)
        {
            this.mensajeError = valor;
        }
    }
}
