using System;
using System.Collections.Generic;
using NHibernate;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    /// <summary>
    /// Interface de Clase para crear manejar y ejecutar STORE PROCEDURES
    /// a nivel de repositorios de NHibernate para fabricas y session
    /// </summary>
    public interface IStoreProcedure
    {
        /// <summary>
        /// The three SQL fragments run in pre, main, post order when the query is built by
        /// ArmarQuery.
        /// </summary>
        string sqlPreExec { get; set; }
        string sqlExec { get; set; }
        string sqlPostExec { get; set; }
        string campoScalar { get; set; }

        /// <summary>
        /// Setters return the instance so calls can be chained.
        /// </summary>
        IStoreProcedure SetSqlPreExec(string sql);
        IStoreProcedure SetSqlExec(string sql);
        IStoreProcedure SetSqlPostExec(string sql);
        IStoreProcedure SetCampoScalar(string sql);

        
        void ExecDirect(object parametros);
        string GetQuerySql(object parametros);
    }


    /// <summary>
    ///     Parte de comportamiento COMUN de las clases dercivadas de esta
    /// </summary>
    public interface IStoreProcedureBehavior
    {
        /// <summary>
        /// Session de Hibernate para ejecutar
        /// </summary>
        ISession session { get; set; }

        /// <summary>
        /// Holds the query most recently built by ArmarQuery.
        /// </summary>
        ISQLQuery query { get; set; }

        Type tipoAttrParametrosIn { get; set; }

        /// <summary>
        /// Combines the pre, main and post SQL with the input parameters into one native query on
        /// the session.
        /// </summary>
        ISQLQuery ArmarQuery(object parametrosIn, string sqlPreExec, string sqlExec, string sqlPostExec);
    }


    /// <summary>
    ///     Clase para crear manejar y ejecutar STORE PROCEDURES
    ///     a nivel de repositorios de NHibernate para fabricas y session
    /// </summary>
    /// <typeparam name="Tout">
    ///     Tipo de salida que se le da al usar
    ///     esta cclase de forma directa
    /// </typeparam>
    public interface IStoreProcedure<Tout> : IStoreProcedure
    {
        /// <summary>
        ///     Establece el SQL a ser ejecutado al inicio del prodecimiento Almacenado
        /// </summary>
        /// <param name="sql">SQL a ser ejecutado</param>
        /// <returns>esta misma clase</returns>
        new IStoreProcedure<Tout> SetSqlPreExec(string sql);

        /// <summary>
        ///     Establece el SQL a ser ejecutado en el cuerpo del Procedimiento Almacenado
        /// </summary>
        /// <param name="sql">SQL a ser ejecutado</param>
        /// <returns>esta misma clase</returns>
        new IStoreProcedure<Tout> SetSqlExec(string sql);

        /// <summary>
        ///     Establece el SQL a ser ejecutado al final del prodecimiento Almacenado
        /// </summary>
        /// <param name="sql">SQL a ser ejecutado</param>
        /// <returns>esta misma clase</returns>
        new IStoreProcedure<Tout> SetSqlPostExec(string sql);

        /// <summary>
        ///     Establece el SQL a ser ejecutado 
        ///     al final del prodecimiento Almacenado y retorna un escalar
        /// </summary>
        /// <param name="sql">SQL a ser ejecutado que debe de retornar un escalar</param>
        /// <returns>esta misma clase</returns>
        new IStoreProcedure<Tout> SetCampoScalar(string sql);

        /// <summary>
        ///     Ejecuta el procedimiento almacenado y retorna un campo escalar
        /// </summary>
        /// <param name="parametros">
        ///     Parametros con los datos
        ///     de variables a ser usadas en el procedimiento ejecutado
        /// </param>
        /// <returns>Resultado de la ejecucion de la operacion</returns>
        Tout ExecScalar(object parametros);

        /// <summary>
        /// Ejecuta el SQL tal cual y retorna una colecion tipo lista
        ///  de objetos tipo <b>Tout</b>
        /// </summary>
        /// <param name="parametros"> Objeto con los datos de los variables del PRC a ser ejecutado</param>
        /// <returns>Resultado de la ejecuccion de la operacion</returns>
        List<Tout> ExecList(object parametros);
    }
}
