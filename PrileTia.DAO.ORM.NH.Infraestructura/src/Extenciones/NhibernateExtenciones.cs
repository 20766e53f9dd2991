/*
 * Extension methods for NHibernate IQuery that bind parameters from an object's attributed
 * properties and choose how rows come back. SetParameters reads the properties tagged with
 * AttrMappingColumna and binds each value under its mapped name, with a type chosen by
 * RepositoriosExtencion.SetTipoDatoHibernate. DynamicList and MappingToObject each set a result
 * transformer, and DynamicList also runs the query.
 */
using NHibernate;
using System.Collections.Generic;
using NHibernate.Transform;
using NHibernate.Impl;
using System.Dynamic;
using System;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using PrileTia.Utilidades.Generales.Atributos;
using PrileTia.Utilidades.Generales.Extenciones;
using PrileTia.Utilidades.Generales.Excepciones;
using PrileTia.DAO.ORM.NH.Infraestructura.Transformadores;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Extenciones
{
    /// <summary>
    /// Extenciones para objetos de navegacion en nhibernate con IQuery
    /// </summary>
    public static class NhibernateExtenciones
    {
        /// <summary>
        /// Seteo de parametros marca en queryalterado
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parametros"></param>
        /// <returns></returns>
        public static IQuery SetParameters(this IQuery query, object parametros )
        {
            try
            {
                // Each pair holds a property and the parameter name its value is bound to; an
                // object with no tagged properties leaves the query unchanged.
                List<KeyValuePair<System.Reflection.PropertyInfo, string>> mapeadorColumna = parametros.GetType().GetValoresCustumAttributosInfo(typeof(AttrMappingColumna),true);

                foreach (KeyValuePair<System.Reflection.PropertyInfo, string> parametro in mapeadorColumna){ 

                    KeyValuePair<Type, object> valorTipo = parametro.Key.GetValorTipo(parametros);
                    bool isVacio = false;
                    bool hayError = false;
                    dynamic valorSeteo= RepositoriosExtencion.SetTipoDatoHibernate(valorTipo.Key,out isVacio,out hayError);
                    
                        // When no NHibernate type is chosen for the property's type, that
                        // parameter is left unset. The cast requires a native SQL query; any other
                        // IQuery throws InvalidCastException, which the catch rethrows.
                        if(valorSeteo!=null)
                            ((SqlQueryImpl)query).SetParameter(parametro.Value, valorTipo.Value, valorSeteo);
                }  
                
               
            }
              catch (Exception ex)
            {
                  throw ex;
            }
            return query;
        }

       
        /// <summary>
        /// resultado dynamic list con resultado sea Anonimo
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static IList<object> DynamicList(this IQuery query)
        {
            // Runs the query immediately and returns one object per row, shaped by
            // NhTransformadores.ExpandoObject.
            return query.SetResultTransformer(NhTransformadores.ExpandoObject).List<object>();
        }
        /// <summary>
        /// Mapeador de objeto
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="query"></param>
        /// <returns></returns>
        public static IQuery MappingToObject<T>(this IQuery query) where T : class
        {
            // AliasToBean fills a new T for each row by matching column aliases to the property
            // names of T. The query is returned unexecuted, so the caller still has to call List.
            return query.SetResultTransformer(Transformers.AliasToBean<T>());
        }
    }
}
