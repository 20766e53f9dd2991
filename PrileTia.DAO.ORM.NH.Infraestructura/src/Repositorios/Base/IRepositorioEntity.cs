using System;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    /// <summary>
    ///     Interface general para hacer uso intensivo de los repositorios
    ///     sean usando NHibernate o DAPPER
    /// </summary>
    /// <typeparam name="T">
    ///     Clase verificada con el
    ///     T:System.class
    /// </typeparam>
    public interface IRepositorioEntity<T> where T : class
    {
        /// <summary>
        ///     Inserta o Actualiza un registro del Repositorios de datos
        ///     de la clase IRepositorioEntity. 
        /// </summary>        
        /// <param name="registro">Registro o Instancia de la clase de tipo Type <T></param>        
        void InsertarOrActualizar(T registro, bool flush = true);

        /// <summary>
        ///     Inserta o Actualiza un conjunto de registros de la clase IRepositorioEntity
        /// del repositorio de datos
        /// </summary>
        /// <param name="registros">Registros a ser insertados o atualizados</param>
        void InsertarOrActualizar(List<T> registros);

        /// <summary>
        ///     Inserta un nuevo registro en el repositorio de datos de la
        /// clase IRepositorioEntity. En caso de falla de operacion se eleva una 
        /// excepci&oacute;n
        /// </summary>        
        /// <param name="registro">Registro o Instancia de la clase de tipo Type <T></param>        
        void Insertar(T registro, bool flush = true);

        /// <summary>
        ///     Inserta un nuevo registro en el repositorio de datos de la
        /// clase IRepositorioEntity. En caso de falla de operacion se eleva una 
        /// excepci&oacute;n
        /// </summary>        
        /// <param name="registro">Registro o Instancia de la clase de tipo Type <T></param>        
        void Insertar(T registro);

        /// <summary>
        ///     Inserta una Lista de registros en el repositorio de datos de la
        /// clase IRepositorioEntity. En caso de falla de operacion se eleva una 
        /// excepci&oacute:n
        /// </summary>        
        /// <param name="registros">Lista de Registros o Instancias de la clase de tipo Type <T></param>
        void Insertar(List<T> registros);


        /// <summary>
        ///     Actualiza un registro del Repositorios de datos
        ///     de la clase IRepositorioEntity. En caso de falla de operacion se eleva una 
        ///     excepci&oacute;n
        /// </summary>        
        /// <param name="registro">Registro o Instancia de la clase de tipo T</param>        
        void Actualizar(T registro, bool flush = true);

        /// <summary>
        ///     Actualiza un registro del Repositorios de datos
        ///     de la clase IRepositorioEntity. En caso de falla de operacion se eleva una 
        ///     excepci&oacute;n
        /// </summary>        
        /// <param name="registro">Registro o Instancia de la clase de tipo T</param>                
        void Actualizar(T registro);


        /// <summary>
        /// Borra un registro de la clase <IRepositorioEntity>. En caso de falla de operacion se eleva una 
        /// excepci&oacute:n
        /// </summary>
        /// <param name="registro">Registro o Instancia de la clase de tipo T</param>        
        void Borrar(T registro, bool flush = true);



        /// <summary>
        /// Borra un registro de la clase <IRepositorioEntity>. En caso de falla de operacion se eleva una 
        /// excepci&oacute:n
        /// </summary>
        /// <param name="filtro">Filtro utilizado para el borrado de registro</param>        
        void Borrar(Expression<Func<T, bool>> filtro);




        /// <summary>
        /// Obtiene el registro de la clase <IRepositorioEntity> indicado por el parametro
        /// <b>id</b>. @return null en caso de no existir. En caso de falla de operacion se eleva una 
        /// excepci&oacute;n
        /// </summary>
        /// <param name="id">Id del registro a consultar</param>        
        T GetById(object id);

        /// <summary>
        /// Obtiene la lista de registros correspondiente al filtro enviado como parámetro.
        /// Si no tiene filtro retorna todos los registros.
        /// En caso de falla de operacion se eleva una 
        /// excepci&oacute;n
        /// </summary>
        /// <param name="filtro">Filtro de tipo expresion</param>        
        IEnumerable<T> GetList(Expression<Func<T, bool>> filtro = null);



        /// <summary>
        /// Metodo Exists que verifica que un registro indicado por
        /// el parametro <b>id</b> exista en la tabla. @return true si existe, 
        /// caso contrario false.
        /// </summary>
        bool Exists(object id);


        /// <summary>
        ///  Metodo Exists que verifica que un registro indicado por
        /// el parametro <b>filtro</b> exista en la tabla. @return true si existe, 
        /// caso contrario false.
        /// </summary>
        bool Exists(Expression<Func<T, bool>> filtro);


        /// <summary>
        /// Obtiene el Registro indicado por el parametro <b>filtro</b> y <b>sql</b>
        /// Si ambos vienen seteados el filtro es ignorado porque sql manda 
        /// En caso de falla de operacion se eleva una 
        /// excepci&oacute;n
        /// </summary>        
        T QueryFirstOrDefault(string sql, object parametros);


        /// <summary>
        /// Obtiene el Registro indicado por el parametro <b>filtro</b> y <b>sql</b>
        /// Si ambos vienen seteados el filtro es ignorado porque sql manda 
        /// En caso de falla de operacion se eleva una 
        /// excepci&oacute;n
        /// </summary>        
        T QueryFirstOrDefault(Expression<Func<T, bool>> filtro);



        /// <summary>
        /// Obtiene la lista de registros correspondiente al filtro enviado como parámetro.
        /// Si no tiene filtro retorna todos los registros.
        /// <b>filtro</b> y <b>sql</b>
        /// Si ambos vienen seteados el filtro es ignorado porque sql manda 
        /// En caso de falla de operacion se eleva una 
        /// excepci&oacute;n
        /// </summary>        
        IEnumerable<T> GetList(string sql, object parametros);



        /// <summary>
        ///     Ejecuta un consulta sql por parte del repositorio.
        ///     <b>sql</b> debe de ser null caso contrario se ejecuta la consultqa
        /// </summary>        
        void Actualizar(string sql, T parametros);


        /// <summary>
        ///     Ejecuta un consulta sql por parte del repositorio.
        ///     <b>sql</b> no debe de ser nulo caso contrario se ejecuta la consulta
        /// </summary>                
        void Actualizar(string sql);




    }
}
