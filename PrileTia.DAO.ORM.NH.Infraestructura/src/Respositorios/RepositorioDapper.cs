/*
 * Wraps Dapper around one lazily opened connection and an optional stored transaction, both kept
 * on the instance and reused by every call. The connection's provider factory and connection
 * string come from the configuration object. GetConexion opens the connection on demand. Each
 * query and command method then passes its arguments through SetdbParams, which builds
 * provider-specific parameters with QueryCommandParameters, and passes the stored transaction so
 * the statement joins it. BeginTransaccion must come before CommitTransaccion or
 * RollBackTransaccion for either to act, and both clear the transaction afterwards. Dispose closes
 * and releases the connection.
 */
using Dapper;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfiguracionORM;
using static Dapper.SqlMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Respositorios
{
    public class RepositorioDapper : IDisposable
    {
        /// <summary>
        /// Shared by every call on this instance; created once and reopened by GetConexion whenever
        /// it is found closed.
        /// </summary>
        protected IDbConnection? _cnx;
        /// <summary>
        /// Set by BeginTransaccion or the Transaccion setter and cleared by CloseTran; while set,
        /// GetTransaction hands it to every Dapper call.
        /// </summary>
        protected IDbTransaction? _transaccion;
        private DbProviderFactory? _factory;
        protected bool disposed;
        protected string? _cnxString;
        protected ConfiguracionConexion? _configuracion;

        public ConfiguracionConexion Configuracion
        {
            get
            {
                return _configuracion;
            }
            set
            {
                _configuracion = value;
            }
        }

        public IDbTransaction? Transaccion
        {
            get
            {
                return _transaccion;
            }
            set
            {
                _transaccion = value;
            }
        }

        public RepositorioDapper()
        {

        }

        public RepositorioDapper(ConfiguracionConexion configuracion)
        {
            _configuracion = configuracion;
        }

        public DbProviderFactory GetFactory()
        {
            // Each call asks the configuration again and overwrites the cached factory, so a
            // changed configuration takes effect on the next call.
            _factory = _configuracion.GetFactory();
            return _factory;
        }
        public string GetCnxString()
        {
            _cnxString = _configuracion.GetCnxString();
            // Replacing with null deletes the substring, e.g. "Server=x;NamedParameters=true;Db=y"
            // becomes "Server=x;Db=y"; the key is removed before the string reaches the provider's
            // connection.
            _cnxString = _cnxString.Replace(";NamedParameters=false", null);
            _cnxString = _cnxString.Replace(";NamedParameters=true", null);
            return _cnxString;
        }
        public IDbTransaction BeginTransaccion()
        {
            // GetConexion opens the connection first if needed, so a transaction can begin on a
            // fresh instance.
            _transaccion = GetConexion()?.BeginTransaction();
            return _transaccion;
        }
        /// <summary>
        /// The stored transaction is always disposed and cleared, even if Commit throws, so the
        /// next BeginTransaccion starts fresh; a failed Commit reaches the caller.
        /// </summary>
        public void CommitTransaccion()
        {
            try
            {
                if (_transaccion != null)
                    _transaccion.Commit();
            }
            finally
            {
                CloseTran();
            }
        }
        /// <summary>
        /// Any exception from Rollback is caught and dropped, so the caller is not told of a failed
        /// rollback; the transaction is still disposed and cleared.
        /// </summary>
        public void RollBackTransaccion()
        {
            try
            {
                if (_transaccion != null)
                    _transaccion.Rollback();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                CloseTran();
            }
        }
        public IDbTransaction? GetTransaction()
        {
            if (_transaccion != null)
                return _transaccion;
            return null;
        }
        private void CloseTran()
        {
            if (_transaccion != null)
            {
                _transaccion.Dispose();
                _transaccion = null;
            }
        }
        public IDbConnection? GetConexion()
        {
            // A connection in any state other than Closed is returned as is; only a missing or
            // closed one is (re)configured and opened.
            if (_cnx == null ||
                    _cnx.State == ConnectionState.Closed)
            {
                if (_cnx == null)
                    _cnx = GetFactory().CreateConnection();
                // The connection string is set again on each reopen, because ConnectionString can
                // only be changed while the connection is closed.
                _cnx.ConnectionString = GetCnxString();
                _cnx.Open();


            }
            return _cnx;
        }
        /// <summary>
        /// Null parameters give Dapper a null parameter object, so the command is sent without
        /// parameters; otherwise the values are turned into parameters from the current provider
        /// factory.
        /// </summary>
        private IDynamicParameters? SetdbParams(object? parametros)
        {
            if (parametros == null)
                return null;

            QueryCommandParameters? q =
                            new QueryCommandParameters(GetFactory());
            q.AddDynamicParams(parametros);
            return q;
        }
        /// <summary>
        /// The stored transaction is passed along, so the statement is part of any transaction
        /// opened with BeginTransaccion and is committed or rolled back with it.
        /// </summary>
        public void Execute(string sql, object? parametros = null, CommandType? commandType = CommandType.Text)
        {

            GetConexion()?.Execute(
                sql,
                param: SetdbParams(parametros),
                transaction: GetTransaction(),
                commandType: commandType);
        }
        /// <summary>
        /// The scalar read, converted to Tout.
        /// </summary>
        public Tout ExecuteScalar<Tout>(string sql, object? parametros = null, CommandType? commandType = CommandType.Text)
        {
            return GetConexion().ExecuteScalar<Tout>(
                sql,
                param: SetdbParams(parametros),
                transaction: GetTransaction(),
                commandType: commandType);
        }
        /// <summary>
        /// The positional true is Dapper's buffered flag, so all rows are read into memory before
        /// the method returns.
        /// </summary>
        public IEnumerable<object> Query(string sql, object? parametros = null, CommandType? commandType = CommandType.Text)
        {
            return GetConexion()?.Query(
                 sql,
                param: SetdbParams(parametros),
                transaction: GetTransaction(),
                true,
                commandType: commandType);
        }
        public IEnumerable<Tout> Query<Tout>(string sql, object? parametros = null, CommandType? commandType = CommandType.Text)
        {
            return GetConexion()?.Query<Tout>(
                 sql,
                param: SetdbParams(parametros),
                transaction: GetTransaction(),
                true,
                commandType: commandType);
        }
        public Tout QueryFirstOrDefault<Tout>(string sql, object? parametros = null, CommandType? commandType = CommandType.Text)
        {
            return GetConexion().QueryFirstOrDefault<Tout>(
                 sql,
                param: SetdbParams(parametros),
                transaction: GetTransaction(),
                commandType: commandType);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only a connection that is not already closed is closed, pool-cleared and disposed; the
        /// disposed flag makes later calls do nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (_cnx != null && _cnx.State != ConnectionState.Closed)
                    {
                        _cnx.Close();
                        try
                        {
                            // Bound at run time: ClearPool is called only if the concrete
                            // connection type has such a method; any other type throws, the
                            // exception is caught, and disposal goes on.
                            dynamic conxNpgSql = _cnx;
                            conxNpgSql.ClearPool();
                        }
                        catch (Exception ex)
                        {

                            
                        }
                        _cnx.Dispose();
                        _cnx = null;

                    }
                }
                disposed = true;
            }
        }

    }

    /// <summary>
    /// Dapper calls AddParameters while it builds each command, so parameters must be collected
    /// with AddDynamicParams beforehand.
    /// </summary>
    public class QueryCommandParameters :
        IDynamicParameters
    {
        /// <summary>
        /// Filled by AddParameter and copied unchanged onto the command by AddParameters.
        /// </summary>
        public List<IDbDataParameter>? _listParameters;

        private DbProviderFactory? _factory;
        // Constructor que inicializa la lista de parámetros
        public QueryCommandParameters(DbProviderFactory? factory)
        {
            _factory = factory;
            _listParameters = new List<IDbDataParameter>();
        }

        // Método que IDynamicParameters requiere implementar
        public void AddParameters(IDbCommand command, Identity identity)
        {
            _listParameters.ForEach(param => command.Parameters.Add(param));
        }

        /// <summary>
        /// Decides which properties become parameters. Enums, string, decimal and DateTime pass
        /// through their TypeCode; Guid, TimeSpan and DateTimeOffset through the list; int? through
        /// the Nullable branch, which checks int.
        /// </summary>
        private static bool IsSimpleType(Type type)
        {
            return type.IsPrimitive
                || new Type[] {
                    typeof(Enum),
                    typeof(String),
                    typeof(Decimal),
                    typeof(DateTime),
                    typeof(DateTimeOffset),
                    typeof(TimeSpan),
                    typeof(Guid)
                }.Contains(type)
                || Type.GetTypeCode(type) != TypeCode.Object
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)
                && IsSimpleType(type.GetGenericArguments()[0]))
                ;
        }
        /// <summary>
        /// Strips Nullable wrappers so a null value can be typed from its underlying type, e.g.
        /// decimal? gives decimal.
        /// </summary>
        private static Type SimpleType(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return SimpleType(type.GetGenericArguments()[0]);
            return type;
        }
        private static bool SiEsDynamic(object data)
        {
            return data is System.Dynamic.ExpandoObject;
        }
        /// <summary>
        /// A field of any type that is not simple, such as a nested object or list, is skipped
        /// without error and never reaches the command.
        /// </summary>
        private void AddParameter(string nomCampo,Type tipoCampo, object value)
        {
            if (IsSimpleType(tipoCampo))
            {
                var param = _factory.CreateParameter();
                // Names carry the "@" prefix, so SQL must refer to a property Id as @Id.
                param.ParameterName = $"@{nomCampo}";
                param.Value = value ?? DBNull.Value;
                // With a null value the provider cannot infer a type from the value, so the DbType
                // is chosen from the declared type. For example, a null int? goes through
                // SimpleType to int and gets Int32; short also maps to Int32, and types not
                // listed, such as bool, get AnsiString.
                if (value == null)
                {
                    Type tipoReal=SimpleType(tipoCampo);
                    if (tipoReal == typeof(string) || tipoReal == typeof(Guid))
                        param.DbType = DbType.AnsiString;
                    else if (tipoReal == typeof(decimal))
                        param.DbType = DbType.Decimal;
                    else if (tipoReal == typeof(float))
                        param.DbType = DbType.Single;
                    else if (tipoReal == typeof(double))
                        param.DbType = DbType.Double;
                    else if (tipoReal == typeof(DateTime)
                        || (tipoReal == typeof(DateTimeOffset))
                        || tipoReal == typeof(TimeSpan))
                        param.DbType = DbType.DateTime;
                    else if (tipoReal == typeof(int)
                        || tipoReal == typeof(short))
                        param.DbType = DbType.Int32;
                    else if (tipoReal == typeof(long))
                        param.DbType = DbType.Int64;
                    else 
                        param.DbType = DbType.AnsiString;

                }
                    
                _listParameters.Add((IDbDataParameter)param);
            }
        }
        public void AddDynamicParams(object parameters)
        {
            var siEsDynamic=SiEsDynamic(parameters);
            if (siEsDynamic==false)
            {
                // Every public instance property of the object is read, e.g. new { Id = 5 } gives
                // one parameter @Id with value 5.
                var listProp = parameters.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).ToList();
                foreach (var prop in listProp)
                    AddParameter(prop.Name, prop.PropertyType, prop.GetValue(parameters));
            }
            else
            {
                // An ExpandoObject's members are read as a dictionary. A member holding null has no
                // type to read and is sent as a text null.
                var convertToEneric = parameters as IDictionary<string, object>;
                foreach (string key in convertToEneric!.Keys)
                    AddParameter(key, convertToEneric[key]?.GetType() ?? typeof(string), convertToEneric[key]);
            }            
        }
    }
}
