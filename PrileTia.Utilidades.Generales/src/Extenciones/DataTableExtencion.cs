/*
 * Turns the rows of a DataTable into objects of a given type by matching columns to public
 * instance properties, and collects per-field and per-row problems as ErrorNivelRegistro entries
 * instead of throwing. Both ConveterToClass overloads first resolve a list of MappingClass
 * entries, setting mapOk, infoCampo and campoMapOriginal. They then read the table row by row and
 * call GetDataRegistro, which fills one object from the reader's current row using only resolved
 * entries. Rows are numbered from 1, and that number is stamped on each row's errors. Both
 * overloads close the reader and dispose the source DataTable in their finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using PrileTia.Utilidades.Generales.Entidades;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    public static class DataTableExtencion
    {
        /// <summary>
        /// Creates a fresh instance of tipo and fills it from the reader's current row. Only
        /// entries with mapOk set and a non-null infoCampo are used. Field failures are appended to
        /// erroresRegistro, and the object is returned even when some fields failed. When
        /// RegtodosLosErrores is false, the first failure stops the loop; iterations already
        /// running still finish, so more than one error can still be recorded.
        /// </summary>
        public static object GetDataRegistro(IDataReader reader, Type tipo, List<MappingClass> listaMapping, List<ErrorNivelRegistro> erroresRegistro, bool RegtodosLosErrores = false)
        {
            List<ErrorNivelRegistro> auxErroresRegistro = new List<ErrorNivelRegistro>();
            var registro = Activator.CreateInstance(tipo);
            // The culture uses "." as the decimal separator, so a column value "12.50" converting
            // to decimal gives 12.5, and it uses 24-hour time patterns.
            var cu = new CultureInfo("es-CO");
            cu.DateTimeFormat.ShortTimePattern = "HH:mm";
            cu.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            cu.NumberFormat.NumberDecimalSeparator = ".";
            cu.NumberFormat.CurrencyDecimalSeparator = ".";
            // Mapping entries are processed in parallel against the same reader row and the same
            // object, which is why the property writes and the error list are locked below.
            Parallel.ForEach(listaMapping, (item, estadoFor) =>
            {
                if (item.mapOk && item.infoCampo != null)
                {
                    object val = null;
                    var tipoCampo = item.infoCampo.PropertyType.RecuperarTipoGenerico();
                    // The actual column name recorded during mapping is preferred over campoMap,
                    // because campoMap may have been trimmed or taken from an attribute.
                    var campoClass = string.IsNullOrWhiteSpace(item.campoMapOriginal) ? item.campoMap : item.campoMapOriginal;
                    try
                    {
                        var pos = reader.GetOrdinal(campoClass);
                        var dt = reader.GetValue(pos);
                        // A DBNull column skips conversion and leaves val null, and that null is
                        // still passed to SetValue.
                        if (dt != DBNull.Value)
                        {
                            try
                            {
                                val = Convert.ChangeType(dt, tipoCampo, cu);
                                if (tipoCampo == Type.GetType("System.DateTime") && val != null)
                                {
                                    // DateTime values are formatted to minute precision and parsed
                                    // back, so 14:05:37 becomes 14:05:00.
                                    val = Convert.ToDateTime(string.Format("{0:yyyy-MM-dd HH:mm}", val));
                                }
                                if (val is string)
                                {
                                    val = val.ToString().Trim();
                                }

                            }
                            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
                            {
                                throw ex;
                            }
                            catch (Exception e)
                            {
                                //para que no reviente en la conversion
                            }
                        }
                        lock (registro)
                        {
                            item.infoCampo.SetValue(registro, val, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        lock (auxErroresRegistro)
                        {
                            // Every error created here has severity 0. When GetOrdinal or GetValue
                            // fails, val is still null, so dataCampo is empty.
                            auxErroresRegistro.Add(new ErrorNivelRegistro { mensajeError = ex.RecuperarExceptionInicial().Message, nombreCampoError = campoClass, dataCampo = val != null ? val.ToString() : string.Empty, severidadError = 0 });
                            if (!RegtodosLosErrores)
                            {
                                estadoFor.Stop();
                            }
                        }
                    }
                }
            });
            // Errors are copied to the caller's list only after the parallel loop ends, so that
            // list is never touched concurrently.
            erroresRegistro.AddRange(auxErroresRegistro);
            return registro;
        }

        /// <summary>
        /// Builds the mapping from property names, or from the valor member of a tipoAttrTitulo
        /// attribute, and returns every row, including rows that had field errors. CampoEnumerable
        /// names a property that receives the 1-based row number. campoEstado names a property that
        /// receives 1 for a clean row or 2 for a row with errors.
        /// </summary>
        public static IEnumerable<T> ConveterToClass<T>(this DataTable dt, List<ErrorNivelRegistro> errores, bool snRecursivo = false, Type tipoAttrTitulo = null, Expression<Func<object>> CampoEnumerable = null, Expression<Func<object>> campoEstado = null) where T : class
        {
            string nombreCampoEstado = campoEstado.GetName(), nombreCampoEnumerable = CampoEnumerable.GetName();
            var lista = new List<T>();
            string campoProceso = string.Empty;
            var reader = dt.CreateDataReader();

            try
            {
                var cnt = 1;
                var datos = new DataColumn[dt.Columns.Count];
                dt.Columns.CopyTo(datos, 0);
                Type ttipo = typeof(T).RecuperarTipoGenerico();
                var campos = ttipo.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                var campoEstado1 = campos.Where(x => x.Name == nombreCampoEstado).SingleOrDefault();
                Type tipoEstado = null;
                var campoEnumerable = campos.Where(x => x.Name == nombreCampoEnumerable).SingleOrDefault();
                Type tipoEnumerable = null;
                // The state property is ignored unless its type, as returned by
                // RecuperarTipoGenerico, is int.
                if (campoEstado1 != null)
                {
                    tipoEstado = campoEstado1.PropertyType.RecuperarTipoGenerico();
                    //Todos los campos que son estado nulos, deben ser de tipo int
                    if (tipoEstado != typeof(int))
                    {
                        campoEstado1 = null;
                    }
                }
                // The row-number property is ignored unless IsTipoNumerico accepts its type.
                if (campoEnumerable != null)
                {
                    tipoEnumerable = campoEnumerable.PropertyType.RecuperarTipoGenerico();
                    if (!tipoEnumerable.IsTipoNumerico())
                    {
                        campoEnumerable = null;
                    }
                }
                List<MappingClass> listaMapping = new List<MappingClass>();
                // The mapping list is built in parallel, so its order varies between runs. That
                // does not matter, because the entries are matched to columns by name below.
                Parallel.ForEach(campos, (campo, estado) =>
                {
                    var tipoCampo = campo.PropertyType.RecuperarTipoGenerico();
                    var campoClass = campo.Name;
                    if (tipoAttrTitulo != null)
                    {
                        var atrr = campo.GetCustomAttributes(tipoAttrTitulo, true);
                        if (atrr != null && atrr.Any())
                        {
                            // The attribute is read dynamically. If it has no usable valor member,
                            // the exception is swallowed and the property name stays as the column
                            // name.
                            dynamic atrrCampo = atrr[0];
                            try
                            {
                                campoClass = atrrCampo.valor;
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    lock (listaMapping)
                    {
                        listaMapping.Add(new MappingClass { mapOk = false, campoClass = campo.Name, campoMap = campoClass, infoCampo = campo });
                    }
                });
                // Matching compares trimmed names with case-sensitive equality. Properties with no
                // matching column keep mapOk false and are skipped without producing an error. If
                // two columns trim to the same name, the later match overwrites campoMapOriginal.
                var joinDatos = listaMapping.Join(datos, a => a.campoMap.Trim(), b => b.ColumnName.Trim(), (a, b) => new { mapings = a, datos = b });
                foreach (var x in joinDatos)
                {
                    // The untrimmed column name is stored so that GetOrdinal finds the real
                    // column.
                    x.mapings.campoMapOriginal = x.datos.ColumnName;
                    x.mapings.mapOk = true;
                }
                while (reader.Read())
                {
                    campoProceso = string.Empty;
                    try
                    {
                        var registro = Activator.CreateInstance(typeof(T)) as T;
                        var errData = new List<ErrorNivelRegistro>();
                        // Passing true records every failing field of the row instead of stopping
                        // at the first one.
                        registro = (dynamic)GetDataRegistro(reader, ttipo, listaMapping, errData, true);
                        //el campo de estado se emprieza en 1
                        //1 registro valido
                        //2 Registro con errores
                        if (campoEnumerable != null)
                        {
                            try
                            {
                                // The row counter is converted to the property's numeric type, so
                                // row 3 becomes 3L for a long property. A failed conversion leaves
                                // the property unset.
                                var valAux = Convert.ChangeType(cnt, tipoEnumerable);
                                campoEnumerable.SetValue(registro, valAux, null);
                            }
                            catch (Exception e)
                            {

                            }
                        }

                        int valorEstado = 1;
                        // Every error from GetDataRegistro has severity 0, so any field failure
                        // marks the row with state 2.
                        if (errData.Any(c => c.severidadError == 0))
                        {
                            valorEstado = 2;
                        }
                        if (campoEstado1 != null)
                        {
                            campoEstado1.SetValue(registro, valorEstado, null);
                        }
                        // The row is added whether or not it had field errors; only an exception
                        // while building the row keeps it out.
                        lista.Add(registro as T);
                        errData.ForEach(c => c.fila = cnt);
                        errores.AddRange(errData);
                    }
                    catch (Exception ex)
                    {
                        // A failure outside the per-field handling drops the row and records a
                        // single error carrying the row number.
                        errores.Add(new ErrorNivelRegistro { nombreCampoError = "Error Procesando registro", dataCampo = string.Empty, fila = cnt, mensajeError = ex.RecuperarExceptionInicial().Message });
                    }
                    cnt++;
                }
            }
            catch (Exception ex)
            {
                // A failure outside the row loop adds an error with no row number. Rows already
                // converted are still returned.
                errores.Add(new ErrorNivelRegistro { mensajeError = "Error: " + ex.RecuperarExceptionInicial().Message });
            }
            finally
            {
                reader.Close();
                reader.Dispose();
                dt.Dispose();
            }
            return lista;
        }

        /// <summary>
        /// Returns the elements of a that are absent from b, using case-sensitive comparison and
        /// keeping duplicates. For a = {"Id","Nombre","Id"} and b = {"Id"}, the result is
        /// {"Nombre"}.
        /// </summary>
        public static List<string> ComparaArrays(string[] a, string[] b)
        {
            return a.Where(c => !b.Contains(c)).ToList();
        }


        /// <summary>
        /// Convierte filas de un dataTable en listado de un objeto.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public static IEnumerable<T> ConveterToClass<T>(this DataTable dt, List<MappingClass> mapping, out List<ErrorNivelRegistro> erroresOut, Expression<Func<object>> CampoEnumerable = null, bool agregarRegistrosFallidos = false) where T : class
        {
            // Uses a caller-supplied mapping and modifies the caller's MappingClass objects in
            // place. This method only clears mapOk, never sets it, so entries must arrive with
            // mapOk already true to be used. By default, rows with any field error are left out of
            // the result.
            var lista = new List<T>();
            var errores = new List<ErrorNivelRegistro>();
            var reader = new DataTableReader(dt);
            try
            {
                reader = dt.CreateDataReader();
                var datos = new DataColumn[dt.Columns.Count];
                dt.Columns.CopyTo(datos, 0);
                var campos = typeof(T).GetProperties();
                mapping.ForEach(c =>
                {
                    // Null names become empty strings and the others are trimmed, so later
                    // comparisons use exact trimmed names.
                    c.campoMap = string.IsNullOrEmpty(c.campoMap) ? string.Empty : c.campoMap.Trim();
                    c.campoClass = string.IsNullOrEmpty(c.campoClass) ? string.Empty : c.campoClass.Trim();
                });
                // Entries whose campoMap matches no trimmed column name are disabled and get an
                // error message.
                var columnasFaltantesOrigen = ComparaArrays(mapping.Select(c => c.campoMap).ToArray(), datos.Select(c => c.ColumnName.Trim()).ToArray());
                if (columnasFaltantesOrigen.Any())
                {
                    var noEncontradas = mapping.Where(c => columnasFaltantesOrigen.Contains(c.campoMap));
                    foreach (var c in noEncontradas)
                    {
                        c.mapOk = false;
                        c.error = $"Campo {c.campoMap},  no existe en el origen de datos ";
                    }
                }
                // Entries whose campoClass matches no property of T are disabled the same way.
                var columnasFaltantesCamposClass = ComparaArrays(mapping.Select(c => c.campoClass).ToArray(), campos.Select(c => c.Name).ToArray());
                if (columnasFaltantesCamposClass.Any())
                {
                    var noEncontradas = mapping.Where(c => columnasFaltantesCamposClass.Contains(c.campoClass));
                    foreach (var c in noEncontradas)
                    {
                        c.mapOk = false;
                        c.error = $"Campo {c.campoClass},  no existe en el origen de datos ";
                    }
                }
                // Each disabled entry, including one that arrived with mapOk false, adds an error
                // with no row number, using the entry's current error text.
                mapping.Where(c => !c.mapOk).ForEachV2(c => errores.Add(new ErrorNivelRegistro { mensajeError = c.error }));
                // The PropertyInfo is attached only to enabled entries, and GetDataRegistro skips
                // entries without one.
                var mapeoOk = mapping.Join(campos, a => a.campoClass, b => b.Name, (a, b) => new { mapOk = a, prop = b })
                            .Where(a => a.mapOk.mapOk)
                            .Select(a => new { infoCampo = a.prop, mapping = a.mapOk });
                foreach (var x in mapeoOk)
                {
                    x.mapping.infoCampo = x.infoCampo;
                }
                // The real, untrimmed column name is kept for each matched entry so that
                // GetOrdinal can find the column.
                var mapeoRealizado = mapping.Join(datos, a => a.campoMap, b => b.ColumnName.Trim(), (a, b) => new { mapping = a, datoReal = b });
                foreach (var x in mapeoRealizado)
                {
                    x.mapping.campoMapOriginal = x.datoReal.ColumnName;
                }
                // If no entry survives validation, no rows are read and only the mapping errors
                // are returned.
                if (mapping.Any(c => c.mapOk))
                {
                    int cnt = 1;
                    string nombreCampoEnumerable = CampoEnumerable.GetName();
                    while (reader.Read())
                    {
                        var errData = new List<ErrorNivelRegistro>();
                        try
                        {
                            // The default RegtodosLosErrores of false means the first failing
                            // field stops the rest of that row's fields.
                            object registro = GetDataRegistro(reader, typeof(T), mapping, errData);
                            if (!string.IsNullOrWhiteSpace(nombreCampoEnumerable))
                            {
                                // The row-number property is looked up by name on every row. The
                                // int counter is assigned directly, so a property that cannot take
                                // an int is silently left unset.
                                var infoCampo = typeof(T).GetProperties().Where(c => c.Name == nombreCampoEnumerable).FirstOrDefault();
                                if (infoCampo != null)
                                {
                                    try
                                    {
                                        infoCampo.SetValue(registro, cnt, null);
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                }

                            }
                            var add = true;
                            if (errData.Any())
                            {
                                errData.ForEach(reg =>
                                {
                                    reg.fila = cnt;
                                });
                                // A row with field errors is kept only when
                                // agregarRegistrosFallidos is true. Its errors are reported either
                                // way, with the row number set.
                                if (!agregarRegistrosFallidos)
                                {
                                    add = false;
                                }
                            }
                            if (add && registro != null)
                            {
                                lista.Add(registro as T);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception while building the row keeps the row out and records
                            // the error with its row number.
                            errData.Add(new ErrorNivelRegistro { fila = cnt, mensajeError = ex.RecuperarExceptionInicial().Message });
                        }
                        if (errData.Any())
                        {
                            errores.AddRange(errData);
                        }
                        cnt++;
                    }
                }
            }
            catch (Exception ex)
            {
                errores.Add(new ErrorNivelRegistro { mensajeError = ex.RecuperarExceptionInicial().Message });
            }
            finally
            {
                reader.Close();
                reader.Dispose();
                dt.Dispose();
            }
            // The error list is assigned here, after the finally block, so the caller receives the
            // errors even when processing failed early.
            erroresOut = errores;
            return lista;
        }
    }
}
