using System;
using System.Collections.Generic;
using System.Data;

namespace PrileTia.Utilidades.Generales.Interfaces
{
    /// <summary>
    /// Interface IParametrosDataExportacion
    /// </summary>
    public interface IParametrosDataExportacion
    {
        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        IEnumerable<object> source { get; set; }

        /// <summary>
        /// Gets or sets the titulos.
        /// </summary>
        /// <value>The titulos.</value>
        IEnumerable<IParametrosTitulosExportacion> titulos { get; set; }
        /// <summary>
        /// Gets or sets the titulo.
        /// </summary>
        /// <value>The titulo.</value>
        string titulo { get; set; }
        /// <summary>
        /// Gets or sets the titulo_hoja.
        /// </summary>
        /// <value>The titulo_hoja.</value>
        string titulo_hoja { get; set; }
        /// <summary>
        /// Gets or sets the type of the source.
        /// </summary>
        /// <value>The type of the source.</value>
        Type tipoSource { get; set; }


        /// <summary>
        /// Gets or sets the type of the attr mostrar.
        /// </summary>
        /// <value>The type of the attr mostrar.</value>
        Type attrMostrar { get; set; }
        /// <summary>
        /// Gets or sets the type of the attr titulos.
        /// </summary>
        /// <value>The type of the attr titulos.</value>
        Type attrTitulos { get; set; }
        /// <summary>
        /// Gets or sets the origen data table.
        /// </summary>
        /// <value>The origen data table.</value>
        DataTable OrigenDataTable { get; set; }

        /// <summary>
        /// Gets or sets the fila inicial.
        /// </summary>
        /// <value>The fila inicial.</value>
        int filaInicial { get; set; }

        /// <summary>
        /// Gets or sets the columna inicial.
        /// </summary>
        /// <value>The columna inicial.</value>
        int columnaInicial { get; set; }
    }
}
