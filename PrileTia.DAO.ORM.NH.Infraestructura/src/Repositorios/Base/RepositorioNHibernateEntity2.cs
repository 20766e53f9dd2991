using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Linq;
using NHibernate.Transform;
using PrileTia.DAO.ORM.NH.Infraestructura.Extenciones; 

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    /// <summary>
    /// Generic repository that goes through an IRepositorioNHibernate, so every call uses whatever
    /// session that owner currently exposes.
    /// </summary>
    public class RepositorioNHibernateEntity2<T>  : IRepositorioEntity<T> where T : class, new()
    {
        private IRepositorioNHibernate _repositorio ; 

        public RepositorioNHibernateEntity2(IRepositorioNHibernate repositorio)
        {
            _repositorio = repositorio;
        }

        /// <summary>
        /// Actualiza un registro
        /// </summary>
        /// <param name="registro"></param>
        public void Actualizar(T registro)
        {
            Actualizar(registro,true);
        }

        /// <summary>
        /// A single-record write with flush is flushed and then evicted, so later reads of the same id
        /// go back to the database instead of the session cache; without flush it stays in the session.
        /// </summary>
        public void Actualizar(T registro, bool flush = true)
        {
            _repositorio.Session.Update(registro);
            // Flush must come before Evict; an entity evicted while its change is still pending
            // would leave that change unwritten, so without a flush it stays in the session.
            if (flush)
            {
                _repositorio.Flush();
                _repositorio.Evict(registro);
            }
        }

        /// <summary>
        /// Borra el registro, realiza la consulta para bajarla y despues realiza el borrado
        /// </summary>
        /// <param name="filtro"></param>
        public void Borrar(Expression<Func<T, bool>> filtro)
        {
            // Deletion loads the matching rows first and removes them one by one, so an empty
            // filter result writes nothing and does not flush.
            var resultado = GetList(filtro);
            if (resultado != null && resultado.Any())
            {
                foreach (var registro in resultado)
                {
                    // The flush is deferred inside the loop so all deletes go out in a single
                    // flush after the last one is queued.
                    Borrar(registro,false);
                }
                _repositorio.Flush();
            }
        }

        public void Borrar(T registro, bool flush = true)
        {
            _repositorio.Session.Delete(registro);
            if (flush)
            {
                _repositorio.Flush();
                _repositorio.Evict(registro);
            }
        }

        public bool Exists(Expression<Func<T, bool>> filtro)
        {
            return _repositorio.Session.Query<T>().Any(filtro);
        }

        public bool Exists(object id)
        {
            return GetById(id) != null;
        }

        public T GetById(object id)
        {
            // A null id returns null without touching the session, so Exists(null) is false.
            return id != null ? _repositorio.Session.Get<T>(id) : null;
        }

        public IEnumerable<T> GetList(Expression<Func<T, bool>> filtro = null)
        {
            // A null filter loads the whole table into memory.
            return filtro != null ? _repositorio.Session.Query<T>().Where(filtro).ToList() : _repositorio.Session.Query<T>().ToList();
        }

        /// <summary>
        /// Each record is saved without flushing and stays in the session until the single flush
        /// that follows the loop.
        /// </summary>
        public void Insertar(List<T> registros)
        {
            foreach (var registro in registros)
            {
                Insertar(registro,false);
            }
            _repositorio.Flush();
        }

        public void Insertar(T registro)
        {
            Insertar(registro, true);
        }

        public void Insertar(T registro,  bool flush = true)
        {
            _repositorio.Session.Save(registro);
            if (flush)
            {
                _repositorio.Flush();
                _repositorio.Evict(registro);
            }
        }

        public void InsertarOrActualizar(List<T> registros)
        {

            foreach (var registro in registros)
            {
                InsertarOrActualizar(registro, false);
            }

            _repositorio.Flush();
        }
        public void InsertarOrActualizar(T registro)
        {
            InsertarOrActualizar(registro,true);
        }
        public void InsertarOrActualizar(T registro, bool flush = true)
        {
            _repositorio.Session.SaveOrUpdate(registro);
            if (flush)
            {
                _repositorio.Flush();
                _repositorio.Evict(registro);
            }
        }

        public T QueryFirstOrDefault(string sql, object parametros)
        {
            // The first row, if any.
            var query = _repositorio.Session.CreateSQLQuery(sql).SetParameters(parametros).SetResultTransformer(Transformers.AliasToBean(typeof(T)));

            return query.List<T>().FirstOrDefault();
        }

        public T QueryFirstOrDefault(System.Linq.Expressions.Expression<Func<T, bool>> filtro)
        {
            return _repositorio.Session.Query<T>().Where(filtro).FirstOrDefault();
        }

        public IEnumerable<T> GetList(string sql, object parametros)
        {
            // AliasToBean matches column aliases to T's property names, so every selected column
            // needs an alias equal to a property.
            return _repositorio.Session.CreateSQLQuery(sql).SetParameters(parametros).SetResultTransformer(Transformers.AliasToBean(typeof(T))).List<T>();
        }

        public void Actualizar(string sql, T parametros)
        {
            _repositorio.Session.CreateSQLQuery(sql).SetParameters(parametros).ExecuteUpdate();
        }


        public void Actualizar(string sql)
        {
            _repositorio.Session.CreateSQLQuery(sql).ExecuteUpdate();
        }
    }
}
