/*
 * Runs SQL built from three text parts through an NHibernate session, with arguments read by
 * reflection from an input object. The non-generic base holds the parts and the session. It hands
 * query building to an IStoreProcedureBehavior, whose ArmarQuery returns the ISQLQuery kept in
 * _query. The generic layer then declares scalar columns on that query for the result type Tout
 * and runs it for one value or a list. Callers set the parts through the chained Set methods
 * before calling an Exec method or GetQuerySql, because each of those calls rebuilds the query
 * from the current parts.
 */
using NHibernate;
using NHibernate.Transform;
using PrileTia.Utilidades.Generales.Excepciones;
using PrileTia.Utilidades.Generales.Extenciones;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    public abstract class StoreProcedureAbstract : IStoreProcedure
    {
        protected ISession _session;
        protected Type _tipoAttrParametrosIn;
        protected Type _tipoAttrParametrosOut;
        /// <summary>
        /// Holds the query from the last ArmarQuery call; JoinQuery, ArmarSalidaQuery and the Exec
        /// methods read it, so ArmarQuery must run before them.
        /// </summary>
        protected ISQLQuery _query;
        protected bool isNativeTsalida = false;
        protected bool isDynamic = false;
        /// <summary>
        /// Hands the session and the input attribute type to the behavior, so its ArmarQuery can
        /// create the query and find the marked properties; the output attribute type stays here
        /// for ArmarSalidaQuery.
        /// </summary>
        public StoreProcedureAbstract(IStoreProcedureBehavior pTipoStoreProcedure, ISession session, Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            isNativeTsalida = false;
            _session = session;
            _tipoAttrParametrosIn = attrParametrosIn;
            _tipoAttrParametrosOut = attrParametrosOut;
            TipoStoreProcedure = pTipoStoreProcedure;
            TipoStoreProcedure.session = session;
            TipoStoreProcedure.tipoAttrParametrosIn = _tipoAttrParametrosIn;
            TipoStoreProcedure.query = _query;
        }
        /// <summary>
        /// Comportamiento seleccionado para el Store Procedure
        /// </summary>
        public IStoreProcedureBehavior TipoStoreProcedure { get; set; }
        public string sqlPreExec { get; set; }
        public string sqlExec { get; set; }
        public string sqlPostExec { get; set; }
        public string campoScalar { get; set; }
        /// <summary>
        /// Arma la query
        /// </summary>
        /// <param name="parametros">Valores de parametros</param>
        protected void ArmarQuery(Object parametros)
        {
            // Replaces _query on every call.
            _query = TipoStoreProcedure.ArmarQuery(parametros, sqlPreExec, sqlExec, sqlPostExec);
        }
        public IStoreProcedure SetSqlPreExec(string sql)
        {
            // The trailing space keeps the parts apart, and a behavior appends its argument list
            // straight onto sqlExec; "EXEC sp" becomes "EXEC sp " before the list.
            sqlPreExec = (sql + " ");
            return this;
        }
        public IStoreProcedure SetSqlExec(string sql)
        {
            sqlExec = (sql + " ");
            return this;
        }
        public IStoreProcedure SetSqlPostExec(string sql)
        {
            sqlPostExec = (sql + " ");
            return this;
        }
        /// <summary>
        /// campoScalar names the single column read when Tout is a native type, so it must be set
        /// before ExecScalar or ExecList in that case.
        /// </summary>
        public IStoreProcedure SetCampoScalar(string campo)
        {
            campoScalar = campo;
            return this;
        }


        /// <summary>
        /// Builds and runs the query and discards any result.
        /// </summary>
        public void ExecDirect(Object parametros)
        {
            ArmarQuery(parametros);
            _query.UniqueResult();
        }

        /// <summary>
        /// Obtiene la query con los parametros
        /// </summary>
        /// <returns>String query</returns>
        protected string JoinQuery()
        {
            // Text that is only whitespace yields an empty string; otherwise leading and trailing
            // spaces, such as those the Set methods add, are trimmed.
            if (!string.IsNullOrWhiteSpace(_query.QueryString))
                return _query.QueryString.Trim();
            return string.Empty;
        }

        /// <summary>
        /// Returns the SQL text without running it; argument values are bound on the rebuilt query,
        /// but the text still shows their placeholders.
        /// </summary>
        public string GetQuerySql(Object parametros)
        {
            ArmarQuery(parametros);
            return JoinQuery();
        }
    }

    public abstract class StoreProcedureAbstract<Tout> : StoreProcedureAbstract, IStoreProcedure<Tout>
    {
        public StoreProcedureAbstract(IStoreProcedureBehavior pTipoStoreProcedure, ISession session, Type attrParametrosIn = null, Type attrParametrosOut = null) : base(pTipoStoreProcedure, session, attrParametrosIn, attrParametrosOut) { }

        /// <summary>
        /// Declares the result columns on _query. A value of the type is created only to classify
        /// it. string is handled apart because Activator cannot build it without a constructor
        /// argument. For a generic type only the first type argument is created, so int? yields a
        /// boxed 0 of type int.
        /// </summary>
        protected void ArmarSalidaQuery(Type tipoSalida)
        {

            object objSalida;
            if (tipoSalida == typeof(string))
                objSalida = string.Empty;
            else
            {
                if (tipoSalida.IsGenericType)
                {
                    objSalida = Activator.CreateInstance(tipoSalida.GetGenericArguments()[0]);
                }
                else
                {
                    objSalida = System.Activator.CreateInstance(tipoSalida);
                }
            }

            // The checks use the instantiated value, so a nullable such as int? counts as native
            // through its underlying type.
            if (objSalida.GetType().IsPrimitive || objSalida is DateTime || objSalida is decimal || objSalida is string)
            {
                // Native results skip the AliasToBean transformer in the Exec methods and map the
                // one column named by campoScalar.
                isNativeTsalida = true;
                bool isTSmall = false;
                bool isNull = false;
                var tipoDatoHibernate = objSalida.GetType().SetTipoDatoHibernate(out isTSmall, out isNull);
                // A type with no NHibernate mapping adds no scalar, so that column is left
                // undeclared.
                if (tipoDatoHibernate != null)
                {
                    _query.AddScalar(campoScalar, tipoDatoHibernate);
                }
            }
            else
            {
                // For a class result, each property marked with the output attribute type gives
                // its attribute text as the column alias and its property type as the scalar type;
                // AliasToBean later fills Tout from these aliases.
                var propiedadesConAttributEjecucionProcedimiento = tipoSalida.GetValoresCustumAttributosInfo(_tipoAttrParametrosOut);
                foreach (var minombre in propiedadesConAttributEjecucionProcedimiento)
                {
                    Type type = null;
                    type = minombre.Key.PropertyType;
                    bool isTSmall = false;
                    bool isNull = false;
                    var tipoDatoHibernate = type.SetTipoDatoHibernate(out isTSmall, out isNull);
                    if (tipoDatoHibernate != null)
                    {
                        _query.AddScalar(minombre.Value, tipoDatoHibernate);
                    }


                }

            }
            if (tipoSalida != null) {
                isDynamic = true;
            }

        }

        /// <summary>
        /// Ejecuta una consulta sobre un store Procedure
        /// </summary>
        /// <param name="parametros">Parametro de entrada</param>
        /// <returns>Retorna un objeto "Atributo de salida" :A1</returns>
        public Tout ExecScalar(Object parametros)
        {
            try
            {
                ArmarQuery(parametros);
                ArmarSalidaQuery(typeof(Tout));
                // Class results are filled by NHibernate's AliasToBean; native ones come back as
                // the scalar value itself.
                if (!isNativeTsalida) _query.SetResultTransformer(Transformers.AliasToBean<Tout>());
                return _query.UniqueResult<Tout>();
            }
            catch (Exception ex)
            {
                // Every failure is wrapped in PrileTiaException, which keeps the original message
                // and inner exception. ExecList does not do this.
                throw new PrileTiaException(ex.Message, ex);
            }
        }
        /// <summary>
        /// Ejecuta una consulta sobre un store Procedure
        /// </summary>
        /// <param name="parametros">Parametro de entrada</param>
        /// <returns>Retorna una lista de objetos del tipo "Atributo de salida" :A1</returns>
        public List<Tout> ExecList(Object parametros)
        {
            ArmarQuery(parametros);
            ArmarSalidaQuery(typeof(Tout));
            if (!isNativeTsalida) _query.SetResultTransformer(Transformers.AliasToBean<Tout>());
            // An empty result set yields an empty list.
            return _query.List<Tout>().ToList();
        }
        /// <summary>
        /// These explicit interface versions repeat the base setters so the chain returns
        /// IStoreProcedure&lt;Tout&gt; and keeps ExecScalar and ExecList reachable.
        /// </summary>
        IStoreProcedure<Tout> IStoreProcedure<Tout>.SetSqlPreExec(string sql)
        {
            sqlPreExec = (sql + " ");
            return this;
        }
        IStoreProcedure<Tout> IStoreProcedure<Tout>.SetSqlExec(string sql)
        {
            sqlExec = (sql + " ");
            return this;
        }
        IStoreProcedure<Tout> IStoreProcedure<Tout>.SetSqlPostExec(string sql)
        {
            sqlPostExec = (sql + " ");
            return this;
        }
        IStoreProcedure<Tout> IStoreProcedure<Tout>.SetCampoScalar(string campo)
        {
            campoScalar = campo;
            return this;
        }
    }

    /// <summary>
    /// These concrete types add nothing to the abstract bases; they let a caller create a manager
    /// with a chosen behavior.
    /// </summary>
    public class StoreProcedureManager<Tout> : StoreProcedureAbstract<Tout> {
        public StoreProcedureManager(IStoreProcedureBehavior pTipoStoreProcedure, ISession session, Type attrParametrosIn = null, Type attrParametrosOut = null) : base(pTipoStoreProcedure, session, attrParametrosIn, attrParametrosOut) { }
    }

    public class StoreProcedureManager : StoreProcedureAbstract
    {
        public StoreProcedureManager(IStoreProcedureBehavior pTipoStoreProcedure, ISession session, Type attrParametrosIn = null, Type attrParametrosOut = null) : base(pTipoStoreProcedure, session, attrParametrosIn, attrParametrosOut) { }
    }
}
