using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.Constantes;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using PrileTia.Utilidades.Generales.Patterns;
using System;
using System.Collections.Generic;
using System.Reflection;
using PrileTia.Utilidades.Generales.Atributos;
using NHibernate.Criterion;
using NHibernate.Type;
using System.Linq;
using NHibernate;
using PrileTia.Utilidades.Generales.Extenciones;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    public static class RepositoriosExtencion
    {
        /// <summary>
        /// Se usa cuando la configuracion de la cadena y repositorio viene de archivo de configuracion
        /// </summary>
        /// <param name="clave"></param>
        /// <param name="repositorio"></param>
        /// <param name="configuracionRepos"></param>
        public static void SetConfiguracionRepositorioCnx(ref string clave, IRepositorio repositorio, List<RepositorioElement> configuracionRepos)
        {
            // Only an entry named exactly "default" can serve as the fallback; if none exists and
            // no other name matches, the method throws below.
            var defaultConfiguracionRepo = configuracionRepos.Where(c => c.Name == "default").FirstOrDefault();
            RepositorioElement configuracionRepo = null;
            // The key is split on '.', and fullName is the last fragment. A key ending in '.' or
            // an empty key yields an empty fragment, which routes to the default entry.
            string[] arrClave = clave.Split('.');
            string fullName = arrClave[arrClave.Length-1];

            //--> si no tiene nombre de conexion completo
            if (String.IsNullOrEmpty(fullName))
            {
                configuracionRepo = defaultConfiguracionRepo; //valor por defecto                
                clave = "default"; //se setea clave por defecto ya que no viene el nombre completo, proveyendo eso se puede cambiar la clave manualmente
            }
            else //--> si tiene nombre de conexion k viene de archivo de configuracion
            {
                // Fragments are concatenated with no separator. For a key "AA.BB.cc" the names
                // tried are "AA", "AABB" and "AABBcc", and the first that exists in the
                // configuration wins, so a shorter prefix shadows a longer name.
                string fullNameTemp = String.Empty;
                foreach (string clase in arrClave)
                {
                    fullNameTemp += clase; //va agregando los fragmentos para seguir la cadena
                    configuracionRepo = null; //ser para inicializar en cada consulta
                    configuracionRepo = configuracionRepos.Where(c => c.Name == fullNameTemp).FirstOrDefault();
                    if (configuracionRepo != null)
                    {
                        // se encontro el repositorio buscado
                        break;
                    }
                }
            }

            // The same check covers both branches: a missing default entry and a key whose
            // prefixes match no entry.
            if (configuracionRepo == null)
                throw new Exception("No existe cadena de conexion"); //si no se encuentra la cadena

            //se setean los datos para conexion
            ((Repositorio)repositorio).connectionString = configuracionRepo.connectionString;
            ((Repositorio)repositorio).tipoMotorSQL = EnumExtensionsNH.GetValueFromString(configuracionRepo.MotorBD);
        }

        public static void CerrarConexiones()
        {
            SingletonProvider<PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM.ConfigCnxOrm>.Instance.LimpiarCache();
        }

        public static void CargarRepositorio(this IRepositorio repositorio, bool cargarReposAux = true)
        {
            repositorio.AbrirConexionBD();
            if (cargarReposAux)
            {
                repositorio.InicializaRepositoriosAux();
                repositorio.GenerarTablasParametricas();
            }
        }

        /// <summary>
        /// Mediante un objeto (T) tipo tabla del modelo, se añaden los campos al SQL
        /// </summary>
        /// <param name="tablaType"></param>
        /// <param name="aliasTabla"></param>
        /// <param name="attrType"></param>
        /// <param name="agregarTodos"></param>
        /// <param name="agregarCollecciones"></param>
        /// <returns></returns>
        public static List<IProjection> SelectCampos(Type tablaType, Type attrType, string aliasTabla,
            bool agregarTodos = false, bool agregarCollecciones = false)
        {
            // Builds projections for a criteria query. A property with the attrType attribute is
            // aliased to that attribute's valor, and any other property is added under its own
            // name only when agregarTodos is set.
            var ctList = new List<IProjection>();
            var tablaMapping = tablaType;
            var isCollection = false;

            var fields = tablaMapping.GetProperties();
            foreach (var field in fields)
            {
                var snContinuar = false;

                /**Si contiene el atributo de ignorar campo, se salta la iteracion*/
                if (field.GetCustomAttributes(typeof(AttrIgnoreCampo), true).FirstOrDefault() != null) snContinuar = true;
                if (snContinuar) continue;

                // Any generic type that implements IEnumerable counts as a collection, so a
                // generic property such as a nullable value type is not treated as one.
                isCollection = false;
                //Si es una collecion de modelo
                if (field.PropertyType.IsGenericType && field.PropertyType.GetInterface("IEnumerable") != null)
                {
                    isCollection = true;
                }

                var attr = string.Empty;
                var fullName = string.Empty;
                // An empty alias gives bare property names. A null alias is not string.Empty, so
                // it produces a name that starts with ".".
                fullName = aliasTabla != string.Empty ? aliasTabla + "." + field.Name : field.Name;
                if (attrType != null)
                {
                    if (field.GetCustomAttributes(attrType, true).Any())
                    {
                        // Only the first matching attribute is used. It is read through dynamic,
                        // so the attribute type must expose a member named valor, or this fails at
                        // run time.
                        dynamic attrName = field.GetCustomAttributes(attrType, true)[0];
                        attr = attrName.valor; //mapeor del atributo
                    }
                }
                // An attribute whose valor is empty is treated like no attribute and falls through
                // to the agregarTodos rule.
                if (attr != string.Empty)
                    ctList.Add(Projections.Property(fullName).As(attr));
                else
                {
                    if (agregarTodos)
                    {
                        // Collections are skipped only when they have no mapped attribute; an
                        // attributed collection property is always projected.
                        if (!agregarCollecciones && isCollection) continue; //si no quiere collecciones continua
                        ctList.Add(Projections.Property(fullName).As(field.Name));
                    }
                }
            }

            return ctList;
        }

        /// <summary>
        /// Retorna el tipo de dato en NHibernate en formato string
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        public static IType SetTipoDatoHibernate(this Type tipo, out bool isCaracter, out bool isDate)
        {
            // Interface types cannot be instantiated, so they return null with both flags false.
            isCaracter = false;
            isDate = false;
            if (!tipo.IsInterface)// no es una coleccion???
            {
                object o;
                // A sample instance is created so that type checks can run against a value. string
                // is special-cased because it has no parameterless constructor.
                if (tipo == typeof(string))
                    o = string.Empty;
                else
                {
                    // For a generic type the first type argument is used, so int? maps as int.
                    // Types with no parameterless constructor make Activator throw.
                    if (tipo.IsGenericType) //es generico con tipo??
                        o = Activator.CreateInstance(tipo.GetGenericArguments()[0]);
                    else
                        o = Activator.CreateInstance(tipo);
                }

                IType retorno;
                //Tipo Numerico en SQL
                if (o is Int16 || o is Int32 || o is short)
                {
                    // Int16 is widened to the Int32 NHibernate type.
                    retorno = NHibernateUtil.Int32;
                }
                else if (o is Double || o is double)
                {
                    retorno = NHibernateUtil.Double;
                }
                else if (o is Decimal || o is decimal)
                {
                    retorno = NHibernateUtil.Decimal;
                }
                else if (o is Single || o is float)
                {
                    retorno = NHibernateUtil.Single;
                }
                else if (o is Int64 || o is long)
                {
                    retorno = NHibernateUtil.Int64;
                }
                else if (o is DateTime)
                {
                    retorno = NHibernateUtil.DateTime;
                    // Dates are flagged as character data so callers quote them as literals.
                    isCaracter = true;
                    isDate = true;
                }
                else if (o is string || o is char)
                {
                    //Tipo Caracter en SQL
                    retorno = NHibernateUtil.AnsiString;
                    isCaracter = true;
                }
                else
                {
                    // Types that are not listed, including bool and enums, return null with both
                    // flags false, so callers write their values unquoted.
                    retorno = null;
                }
                return retorno;
            }
            else
                return null;
        }

        /// <summary>
        /// Dependiendo de una instancia del servidor graba la información en la BD. Y SE EXTIENDE DE CUALQUIER OBJETO
        /// </summary>
        /// <param name="tabla">cualquier objeto</param>
        /// <param name="snUpdate">se hace un update al registro?</param>
        public static void GrabarBD<T>(this T tabla, ISession session, bool snUpdate = false) where T : class
        {
            // Save on a record that already exists, or Update on a record not yet persisted,
            // surfaces as an NHibernate error at flush.
            if (!snUpdate)
                session.Save(tabla);
            else
                session.Update(tabla);
        }

        /// <summary>
        /// Dependiendo de una instancia del servidor graba la información en la BD. Y SE EXTIENDE DE CUALQUIER LISTA
        /// </summary>
        /// <param name="tabla">cualquier objeto</param>
        /// <param name="snUpdate">se hace un update al registro?</param>
        public static void GrabarBD<T>(this IList<T> tabla, ISession session, bool snUpdate = false) where T : class
        {
            foreach (var item in tabla)
            {
                item.GrabarBD(session, snUpdate);//grabo cada registro en la bd
            }
        }

        /// <summary>
        /// Obtiene el valor de una propiedad concreta parseado
        /// </summary>
        /// <param name="campo"></param>
        /// <param name="parametros"></param>
        /// <returns></returns>
        public static string GetValorCampo(PropertyInfo campo, object parametros)
        {
            // Builds an inline SQL literal: "Null" for null, quoted text with single quotes
            // doubled, or the raw value for other types.
            var tipoValor = campo.GetValorTipo(parametros);
            string params1 = "";
            var isCaracter = false;
            var isDate = false;
            //--> tipo de dato hibernate
            var tipoHibernate = SetTipoDatoHibernate(tipoValor.Key, out isCaracter, out isDate);

            // The type flags are computed before this null check, but they are not needed when the
            // value is null.
            if (tipoValor.Value == null)
                return "Null";

            if(isCaracter)
            {
                // tipo de campo fecha en formato yyyyMMdd
                if (isDate)
                    params1 = $"'{string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyyMMdd HH:mm}", tipoValor.Value)}'";
                else
                    params1 = $"'{string.Format("{0}", (object)tipoValor.Value).Replace("'", "''")}'";
            }
            else
            {
                // Numbers use the invariant culture, so the decimal separator is always a dot.
                params1 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", tipoValor.Value);
            }
            return params1;
        }
       
    }
}
