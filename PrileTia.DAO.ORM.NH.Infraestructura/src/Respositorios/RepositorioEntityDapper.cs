/*
 * Implements the entity repository for type T by delegating to a RepositorioDapper. Some methods
 * go through its Execute and Query, which use QueryCommandParameters and the stored transaction.
 * The others call Dapper directly on its connection, with Dapper's own parameter handling and no
 * transaction argument. Inserts use the SQL text given to the constructor.
 */
using Dapper;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using System.Collections.Generic;
using System.Linq;
using static Dapper.SqlMapper;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Respositorios
{
    public partial class RepositorioEntityDapper<T> : 
        IRepositorioEntity<T>
        where T : class, new()
    {
        private RepositorioDapper? _repositorio;
        private string? _sqlInsert;
        public RepositorioEntityDapper(RepositorioDapper? repositorio, string? sqlInsert)
        {
            _repositorio = repositorio;
            _sqlInsert = sqlInsert;
        }
        public void Actualizar(string sql)
        {
            // Called straight on the connection with no parameters and without the stored
            // transaction.
            _repositorio.GetConexion()?.Execute(sql);
        }
        public void Actualizar(string sql, T parametros)
        {
            _repositorio.Execute(sql, parametros);
        }

        public IEnumerable<T> GetList(string sql, object parametros)
        {
            return _repositorio.Query<T>(sql, parametros);
        }

        public void Insertar(List<T> registros)
        {
            foreach (T registro in registros)
            {
                Insertar(registro);
            }
        }

        public void Insertar(T registro)
        {
            // Dapper maps the record's properties to parameters itself; no transaction is passed,
            // so the insert runs outside any transaction begun on the shared repository.
            _repositorio.GetConexion()?.Execute(_sqlInsert, registro);
        }

        public void Insertar(T registro, bool flush = true)
        {
            Insertar(registro);
        }

        public T? QueryFirstOrDefault(string sql, object parametros)
        {
            // Dapper reads every row here before FirstOrDefault keeps the first one, or default
            // when there are none.
            return _repositorio.GetConexion()?.Query<T>(sql, parametros).FirstOrDefault();
        }
    }
}
