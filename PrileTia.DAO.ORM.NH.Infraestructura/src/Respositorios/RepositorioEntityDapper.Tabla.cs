/*
 * Generic data access for T against a table of the same name. The SQL text is built from T's
 * public properties and run through _repositorio, with the record or an ExpandoObject as
 * parameters. Existence checks, filtered deletes and lookups by filter all go through GetList,
 * which reads every row and then applies the compiled filter. InsertarOrActualizar chooses between
 * update and insert by first looking up the record's Id with GetById.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Respositorios
{
    /// <summary>
    /// The entity's own members: the table is named as T and its key is the property Id. A filter
    /// is applied to the rows read from the table.
    /// </summary>
    public partial class RepositorioEntityDapper<T>
    {
        private const string _campoId = "Id";

        private static string Tabla
        {
            get { return typeof(T).Name; }
        }

        public void Actualizar(T registro)
        {
            // Every property except Id becomes a SET pair, so for a type Cliente with Id and
            // Nombre this gives UPDATE Cliente SET Nombre = @Nombre WHERE Id = @Id.
            var campos = typeof(T).GetProperties().Where(p => p.Name != _campoId).Select(p => p.Name + " = @" + p.Name);
            _repositorio.Execute(string.Format("UPDATE {0} SET {1} WHERE {2} = @{2}", Tabla, string.Join(", ", campos), _campoId), registro);
        }

        public void Actualizar(T registro, bool flush = true)
        {
            // This binds to the one-argument overload, which needs no default value, so the method
            // does not call itself.
            Actualizar(registro);
        }

        public void Borrar(T registro, bool flush = true)
        {
            _repositorio.Execute(string.Format("DELETE FROM {0} WHERE {1} = @{1}", Tabla, _campoId), registro);
        }

        public void Borrar(Expression<Func<T, bool>> filtro)
        {
            // ToList reads all matching rows before the first delete, and each row is then deleted
            // by its Id.
            foreach (T registro in GetList(filtro).ToList())
            {
                Borrar(registro);
            }
        }

        public bool Exists(object id)
        {
            return GetById(id) != null;
        }

        public bool Exists(Expression<Func<T, bool>> filtro)
        {
            return GetList(filtro).Any();
        }

        public T GetById(object id)
        {
            // An ExpandoObject gives the parameter the type of the id's value.
            IDictionary<string, object> parametros = new ExpandoObject();
            parametros[_campoId] = id;
            return _repositorio.QueryFirstOrDefault<T>(string.Format("SELECT * FROM {0} WHERE {1} = @{1}", Tabla, _campoId), parametros);
        }

        public IEnumerable<T> GetList(Expression<Func<T, bool>> filtro = null)
        {
            var lista = _repositorio.Query<T>(string.Format("SELECT * FROM {0}", Tabla));
            return filtro == null ? lista : lista.Where(filtro.Compile());
        }

        public void InsertarOrActualizar(T registro, bool flush = true)
        {
            // T must have a public Id property; otherwise GetProperty returns null and this line
            // throws.
            if (Exists(typeof(T).GetProperty(_campoId).GetValue(registro)))
                Actualizar(registro);
            else
                Insertar(registro);
        }

        public void InsertarOrActualizar(List<T> registros)
        {
            foreach (T registro in registros)
            {
                InsertarOrActualizar(registro);
            }
        }

        public T QueryFirstOrDefault(Expression<Func<T, bool>> filtro)
        {
            return GetList(filtro).FirstOrDefault();
        }
    }
}
