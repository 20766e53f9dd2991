/*
 * Reflection-driven extension helpers for arbitrary objects. One method deep-copies an object
 * through a JSON round trip. Another scans an object's scalar public properties to decide whether
 * any holds meaningful data. A third checks properties marked by a caller-chosen attribute and
 * collects an error for each required one left empty. The rest guard delegate calls against null
 * or default sources and fill a text template by regex-replacing one pattern per property with
 * that property's value.
 */
using FluentValidation;
using PrileTia.Utilidades.Generales.Atributos;
using PrileTia.Utilidades.Generales.Entidades;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Threading;
using System.Text.RegularExpressions;
using Newtonsoft.Json;


namespace PrileTia.Utilidades.Generales.Extenciones
{
    public static class ClassExtencion
    {               
        /// <summary>
        /// Clona un objeto
        /// </summary>
        public static T Clonar<T>(this T obj) where T : class
        {

            // The copy is made by serializing to a JSON string and reading it back, so only what
            // the serializer writes and reads survives into the new object.
            string s = JsonExtencion.SerializarObjeto<T>(obj);
            T clon = JsonExtencion.DesearizarObjeto<T>(s);
            return clon;
        }

        /// <summary>
        /// Rewrite foreach like linq extension 
        /// </summary>
        public static void ForEachV2<T>(this IEnumerable<T> query, Action<T> method) where T : class
        {
            // Runs the action on each element in enumeration order; an exception from the action
            // stops the loop and propagates.
            foreach (var v in query)
            {
                method(v);
            }
        }

        /// <summary>
        /// Método de extensión que permite detectar si un objeto cuenta con al menos
        /// un campo con datos. 
        /// </summary>
        /// <param name="expresionesColsExcluidas">
        /// Expresiones lambda que hacen referencia a campos a excluir
        /// en la evaluación.
        /// </param>
        public static bool ExisteDatos<T>(this T obj, params Expression<Func<object>>[] expresionesColsExcluidas) where T : class
        {
            // Collects the names GetName yields for each excluded expression; properties are later
            // skipped by exact match on their Name.
            var listCols = new List<string>();

            foreach (var el in expresionesColsExcluidas)
            {
                listCols.Add(el.GetName());
            }

            bool existeDatos = false;

            // Reflects over the static type T, not obj's runtime type, so properties added only by
            // a derived type are not inspected.
            var listadoCampos = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            List<MemberInfo> campos = new List<MemberInfo>();

            foreach (var propiedad in listadoCampos)
            {
                Type tipo = propiedad.PropertyType;
                tipo = tipo.RecuperarTipoGenerico();

                // Only scalar-like properties count as data holders; collections and nested class
                // properties are ignored entirely.
                if (tipo.IsPrimitive
                        || tipo.IsTipoNumerico()
                        || tipo == typeof(char)
                        || tipo == typeof(Guid)
                        || tipo == typeof(string)
                        || tipo == typeof(DateTime)
                        || tipo == typeof(DateTimeOffset)
                        || tipo == typeof(TimeSpan)
                    )
                {
                    campos.Add(propiedad);
                }
            }

            // Drops excluded and null properties, keeping each remaining value alongside its
            // trimmed text for the checks below.
            var resultados = campos
                                .Cast<PropertyInfo>()
                                .Where(c => !listCols.Contains(c.Name))
                                .Select(c => c.GetValue(obj, null))
                                .Where(val => val != null)
                                .Select(val => new { text = val.ToString().Trim(), val = val })
                                .ToList();

            int existeDatosInt = 0;
            // Any item judged to carry data sets the shared flag to -1; no item ever sets it back
            // to 0. For example, a numeric 0 or a DateTime.MinValue leaves the flag at 0, while 5,
            // a real date or the string "a" sets it. Whitespace-only text trims to "" and counts
            // as empty.
            Parallel.ForEach(resultados, (item, estadoFor) =>
            {
                if (item.val.IsValorNumerico())
                {
                    double valOut = 0;

                    // A numeric value whose text does not parse as a double is treated as having
                    // no data.
                    if (Double.TryParse(item.text, out valOut) && valOut != 0)
                    {
                        Interlocked.Exchange(ref existeDatosInt, -1);
                    }
                }
                else if (item.val is DateTime)
                {
                    if (((DateTime)item.val) != DateTime.MinValue && ((DateTime)item.val) != DateTime.MaxValue)
                    {
                        Interlocked.Exchange(ref existeDatosInt, -1);
                    }

                }
                else if (item.text.Length > 0)
                {
                    Interlocked.Exchange(ref existeDatosInt, -1);
                }

                object sync = new object();
                lock (sync)
                {
                    if (existeDatosInt != 0)
                    {
                        // Break stops new iterations from being scheduled once data has been
                        // found; iterations already running still complete.
                        estadoFor.Break();
                    }
                }
            });

            // Convert.ToBoolean maps -1 to true and 0 to false, so an object with no qualifying
            // properties returns false.
            existeDatos = Convert.ToBoolean(existeDatosInt);

            return existeDatos;
        }

        /// <summary>
        /// Valida campos de una clase
        /// </summary>
        public static List<ErrorNivelRegistro> ValidarModelo<T>(this T obj, Type tAttributo, List<PropertyInfo> Propiedades = null, PropertyInfo campoEnumerable = null, List<KeyValuePair<string, string>> listadoDescripCampos = null) where T : class
        {
            // Returns one error per property that is required and missing; an empty list means
            // every required property has a value.
            var resultados = new List<ErrorNivelRegistro>();

            var tipoRequerido = tAttributo;
            var t = typeof(T);

            if (Propiedades == null)
            {
                // When no property list is supplied, all public instance properties of T are
                // checked.
                Propiedades = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList();
            }

            // Properties are checked in parallel, so errors are added under a lock on the list and
            // their order varies between runs.
            Parallel.ForEach(Propiedades, (campo, estadoLoop) =>
            {
                object[] attributes = campo.GetCustomAttributes(tipoRequerido, true);
                var attReq = false;

                if (attributes != null && attributes.Any())
                {
                    try
                    {
                        // The required flag comes from a member named valor on the first matching
                        // attribute; if it is absent or not a bool, the exception is swallowed and
                        // the property is treated as optional.
                        dynamic at = attributes[0];
                        attReq = at.valor;
                    }
                    catch (Exception)
                    {

                    }

                }

                object valorCampoConv = null;
                object valorCampo = null;

                Type campoTipo = null;

                campoTipo = campo.PropertyType.RecuperarTipoGenerico();

                valorCampo = campo.GetValue(obj, null);

                try
                {
                    // A null value cannot be converted to a value type and throws, which the catch
                    // turns into null, so null counts as missing. DateTime.MinValue and empty
                    // strings are also treated as missing, but a whitespace-only string is not.
                    valorCampoConv = Convert.ChangeType(valorCampo, campoTipo);

                    if (typeof(DateTime) == campoTipo)
                    {
                        if (((DateTime)valorCampoConv) == DateTime.MinValue)
                        {
                            valorCampoConv = null;
                        }

                    }

                    if (typeof(string) == campoTipo)
                    {
                        if (string.IsNullOrEmpty((string)valorCampoConv))
                        {
                            valorCampoConv = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    valorCampoConv = null;
                }

                if (attReq && valorCampoConv == null)
                {
                    int index = -1;
                    if (campoEnumerable != null)
                    {
                        try
                        {
                            // The row number is read from the supplied property and cast to int;
                            // if none is given or the read fails, the row stays -1, giving the
                            // message "Campo es requerido en la fila -1".
                            index = (int)campoEnumerable.GetValue(obj, null);
                        }
                        catch (Exception)
                        {

                        }
                    }

                    string nombreCampoError = campo.Name;
                    if (
                            listadoDescripCampos != null
                            &&
                            listadoDescripCampos.Any(c => c.Key == campo.Name)
                        )
                    {
                        // The first description paired with the property name replaces the raw
                        // name in the error.
                        nombreCampoError = listadoDescripCampos.Where(c => c.Key == campo.Name)
                                                .Select(c => c.Value)
                                                .FirstOrDefault();
                    }

                    var error = new ErrorNivelRegistro()
                    {
                        nombreCampoError = nombreCampoError,
                        fila = index,
                        mensajeError = string.Format("Campo es requerido en la fila {0}", index)
                    };

                    lock (resultados)
                    {
                        resultados.Add(error);
                    }
                }
            });
            return resultados;
        }

        /// <summary>
        /// Realiza evaluación simple donde se valida si el objeto fuente no es nulo
        /// </summary>
        public static TResult IfNotNull<TResult, TSource>(this TSource source, Func<TSource, TResult> onNotDefault)
                    where TSource : class
        {
            // The delegate is checked before the source, so a null delegate throws even when the
            // source is null.
            if (onNotDefault == null)
                throw new ArgumentNullException("onNotDefault");

            if (source != null)
            {
                return onNotDefault(source);
            }

            return default(TResult);
        }

        /// <summary>
        /// Realiza evaluación simple donde se valida si el objeto fuente no es nulo
        /// </summary>
        public static TResult IfNotDefault<TResult, TSource>(
                                                this TSource source,
                                                Func<TSource, TResult> onNotDefault,
                                                Predicate<TSource> isNotDefault = null)
        {
            if (onNotDefault == null)
                throw new ArgumentNullException("onNotDefault");

            // result is true when the source counts as default: without a predicate it is compared
            // with default(TSource), for example 0 for int; with one, the predicate's answer is
            // negated.
            var result = isNotDefault == null
                        ? EqualityComparer<TSource>.Default.Equals(source, default(TSource))
                        : !isNotDefault(source);

            if (!result)
            {
                return onNotDefault(source);
            }

            return default(TResult);
        }

        /// <summary>
        /// Realiza un mapeo de un objeto a un patrón y rellena información desde el primero
        /// </summary>
        public static string MapearClaseString(this object obj, string input, string patron)
        {
            // patron is a composite format string whose {0} receives each property name, and the
            // result is used as a regex. For example, with "#{0}#" and a property Code equal to
            // "X1", every "#Code#" in input becomes "X1".
            string patronMod = patron;
            string conValor = string.Empty;
            //Obtenemos las propiedades del objeto
            var properties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList();

            //para cada propiedad, buscamos el valor en el objeto y lo reasignamos en el texto de entrada
            foreach (var property in properties)
            {
                patronMod = string.Format(patron, property.Name);
                var valor = property.GetValue(obj, null);

                if (valor != null)
                {
                    conValor = Convert.ToString(valor);
                }
                else
                {
                    conValor = String.Empty;
                }


                // "$" is doubled so values are inserted literally rather than read as group
                // references. Each replacement runs on text already altered by earlier properties,
                // so an inserted value can itself be matched by a later property's pattern.
                input = Regex.Replace(input, patronMod, (conValor ?? string.Empty).Replace("$", "$$"));
            }

            return input;
        }



    }


}
