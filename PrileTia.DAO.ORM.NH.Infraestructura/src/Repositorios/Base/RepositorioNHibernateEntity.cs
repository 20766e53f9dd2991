/*
 * Reads and writes single entities through NHibernate, using either a regular ISession or an
 * IStatelessSession depending on which constructor ran. The constructor stores one session and
 * nulls the other. Most operations try the session property first and fall back to sessionState
 * when it returns null. Each property reopens its own kind of session through the stored delegate
 * when it is missing or closed, but only while the other kind is absent. The SQL-string methods
 * and the expression form of QueryFirstOrDefault use session alone.
 */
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
    public class RepositorioNHibernateEntity<T>  : IRepositorioEntity<T> where T : class, new()
    {
        /// <summary>
        /// The constructors set exactly one of _session and _sessionState and leave the other null;
        /// the property getters read that null to tell which mode the repository is in.
        /// </summary>
        private ISession _session;
        private IStatelessSession _sessionState;
        private Func<ISession> _restoreSessionCnx;
        private Func<IStatelessSession> _restoreStateLessCnx;

        /// <summary>
        /// Retorna uan conexion valida, anteriormente teniendo el momento de dejar la session abierta. 
        /// se restableces los servicios. 
        /// </summary>
        protected ISession session
        {
            get
            {
                // The _sessionState == null test stops a stateless repository from opening a
                // regular session. For example, after the stateless constructor, _session is null
                // and _sessionState is set, so the condition is false, the getter returns null,
                // and callers branch to sessionState.
                if ((_session == null || !_session.IsOpen ) && _sessionState == null )
                {
                    _session = _restoreSessionCnx();
                }
                return _session;
            }
            set
            {
                _session = value;
            }
        }

        public void InsertarOrActualizar(T registro)
        {
            InsertarOrActualizar(registro, true); 
        }

        public void Insertar(T registro)
        {
            Insertar(registro,true);
        }

        protected IStatelessSession sessionState
        {
            get
            {
                // Mirrors session: when a regular session is held, this returns the null
                // _sessionState instead of calling the delegate.
                if ((_sessionState == null || !_sessionState.IsOpen) && _session == null)
                {
                    _sessionState = _restoreStateLessCnx();
                }
                return _sessionState;
            }
            set
            {
                _sessionState = value;
            }
        }

        /// <summary>
        /// Regular-session mode; session calls restoreCnx whenever the held session is null or
        /// closed.
        /// </summary>
        public RepositorioNHibernateEntity(ISession session, Func<ISession> restoreCnx )
        {
            _sessionState = null;
            _session = session;
            _restoreSessionCnx = restoreCnx;
        }

        public RepositorioNHibernateEntity(IStatelessSession session, Func<IStatelessSession> restoreCnx)
        {
            _session = null;
            _sessionState = session;
            _restoreStateLessCnx = restoreCnx;
        }


        /// <summary>
        /// Actualiza un registro
        /// </summary>
        /// <param name="registro"></param>
        public void Actualizar(T registro)
        {
            Actualizar(registro,true);
        }

        public void Actualizar(T registro, bool flush = true)
        {
            if (session != null)
            {
                session.Update(registro);
            }
            else
                sessionState.Update(registro);
        }

        /// <summary>
        /// Borra el registro, realiza la consulta para bajarla y despues realiza el borrado
        /// </summary>
        /// <param name="filtro"></param>
        public void Borrar(Expression<Func<T, bool>> filtro)
        {
            // Matching records are loaded first and then deleted one entity at a time rather than
            // in one bulk statement; a null or empty result deletes nothing.
            var resultado = GetList(filtro);
            if (resultado != null && resultado.Any())
            {
                foreach (var registro in resultado)
                {
                    Borrar(registro);
                }
            }
        }

        public void Borrar(T registro, bool flush = true)
        {
            if (session != null )
                session.Delete(registro);
            else
                sessionState.Delete(registro);
        }

        /// <inherited />
        public bool Exists(Expression<Func<T, bool>> filtro)
        {
            if (filtro != null)
                return session != null ? session.Query<T>().Any(filtro) : sessionState.Query<T>().Any(filtro);
            else
                return session != null ? session.Query<T>().Any() : sessionState.Query<T>().Any();
        }

        public bool Exists(object id)
        {
            // Relies on GetById, so a null id gives false without querying.
            return GetById(id) != null;
        }

        public T GetById(object id)
        {
            // A null id returns null at once; otherwise Get looks the row up by primary key on
            // whichever session is active.
            return id != null ? session != null ? session.Get<T>(id) : sessionState.Get<T>(id) : null;
        }

        public IEnumerable<T> GetList(Expression<Func<T, bool>> filtro = null)
        {
            // ToList materializes the rows here, so the query runs before the method returns
            // rather than when the caller enumerates.
            if(filtro != null )
                return session != null ? session.Query<T>().Where(filtro).ToList() : sessionState.Query<T>().Where(filtro).ToList();
            else
                return session != null ? session.Query<T>().ToList() : sessionState.Query<T>().ToList();
        }

        public void Insertar(T registro,bool flush = true)
        {
            if (session != null)
                session.Save(registro);
            else
                sessionState.Insert(registro);
        }

        public void Insertar(List<T> registros)
        {
            // Each item goes through the single-record Insertar, which picks Save or Insert by
            // mode.
            foreach (var registro in registros) Insertar(registro);    
        }

        public void InsertarOrActualizar(List<T> registros)
        {
            // With a stateless session each record is inserted or updated by the single-record overload.
            if (session != null)
            {
                foreach (var registro in registros)
                    session.SaveOrUpdate(registro);
            }
            else
                foreach (var registro in registros) InsertarOrActualizar(registro);
        }

        public void InsertarOrActualizar(T registro, bool flush= true )
        {
            if (session != null)
                session.SaveOrUpdate(registro);
            else
            {
                // A stateless session has no SaveOrUpdate: a transient record is inserted, any other updated.
                var implementador = sessionState.GetSessionImplementation();
                // IsTransient returns a nullable bool, so an undecided (null) answer is not equal
                // to true and falls to Update.
                if (implementador.GetEntityPersister(null, registro).IsTransient(registro, implementador) == true)
                    sessionState.Insert(registro);
                else
                    sessionState.Update(registro);
            }
        }

        //procedimiento que recupera la primera fila que entrega la consulta. 
        //prepara la consulta. 
        // Setea la configuracion de parametros. 
        // Retorna el resultado. 
        public T QueryFirstOrDefault(string sql, object parametros)
        {
            // AliasToBean fills each T by matching column aliases to property names. All rows are
            // listed and the first is taken, or null when there are none.
            var query = session.CreateSQLQuery(sql).SetParameters(parametros).SetResultTransformer(Transformers.AliasToBean(typeof(T)));
            return query.List<T>().FirstOrDefault();
        }

        public T QueryFirstOrDefault(System.Linq.Expressions.Expression<Func<T, bool>> filtro)
        {
            return session.Query<T>().Where(filtro).FirstOrDefault();
        }

        public IEnumerable<T> GetList(string sql, object parametros)
        {
            // Same column-to-property mapping as QueryFirstOrDefault, but returns every row.
            return session.CreateSQLQuery(sql).SetParameters(parametros).SetResultTransformer(Transformers.AliasToBean(typeof(T))).List<T>();
        }

        public void Actualizar(string sql, T parametros)
        {
            // ExecuteUpdate runs the SQL directly without entity tracking; parametros serves only
            // as the source of query parameters.
            session.CreateSQLQuery(sql).SetParameters(parametros).ExecuteUpdate();
        }


        public void Actualizar(string sql)
        {
            session.CreateSQLQuery(sql).ExecuteUpdate();
        }
    }
}
