/*
 * Stores application clients through a shared repository connection and exposes them to callers
 * through IClientStore<TClient>. Create, update and delete each run on a Task.Run worker inside a
 * Begin/Commit transaction on that one connection. Any exception rolls the transaction back and is
 * then rethrown. Lookups return only clients flagged active. The non-generic ClientStore fixes
 * TClient to AppClient, so it can be built from the repository alone.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PrileTia.Servicios.Web.Rest.AuthServer.DAO.Repositorios;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces;

namespace PrileTia.Servicios.Web.Rest.AuthServer.AspIdentity.Store
{
    public class ClientStore : ClientStore<AppClient>
    {
        public ClientStore(RespositorioAuthRest cnx) : base(cnx)
        {
        }
    }

    public class ClientStore<TClient> : IClientStore<TClient>
             where TClient : AppClient
    {
        /// <summary>
        /// Repository connection shared by every method; it holds both the entity sets and the
        /// transaction state, so all calls on one store go through the same transaction handle.
        /// </summary>
        private RespositorioAuthRest _cnx;

        public ClientStore(RespositorioAuthRest cnx)
        {
            _cnx = cnx;
        }


        /// <summary>
        /// Create AppClient
        /// </summary>
        /// <param name="client"/>
        /// <returns/>
        public Task CreateAsync(TClient client)
        {
            // The argument check runs before Task.Run, so a null client throws at the call site
            // instead of faulting the returned task.
            if (client == null) throw new ArgumentException("client");

            return Task.Run(() =>
            {
                _cnx.BeginTransaction();
                try
                {
                    // AppClient ids are mapped as assigned, so the caller must set Id before
                    // inserting; nothing here generates one.
                    _cnx.AppClientes.Insertar((AppClient)client);
                    _cnx.CommitTransaction();
                }
                catch (Exception e)
                {
                    _cnx.RollBackTransaction();
                    throw e;
                }
            });
        }

        /// <summary>
        ///     Deletes a client
        /// </summary>
        /// <param name="client"/>
        /// <returns/>
        public Task DeleteAsync(TClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            return Task.Run(() =>
            {
                _cnx.BeginTransaction();

                try
                {
                    // The user-client links are deleted first, but they stay deleted only if the
                    // whole transaction commits.
                    var usuariosClientes = _cnx.UsuarioAppCliente.GetList(c => c.ClientId == client.Id );
                    foreach (var usuariosCliente in usuariosClientes)
                    {
                        _cnx.UsuarioAppCliente.Borrar(usuariosCliente, true);
                    }

                    var usuariosWsCliente = _cnx.UsuariosWsAppCliente.GetList(c => c.clientId == client.Id );
                    
                    //Si existe un usuario web para el cliente entonces no lo borro
                    if (usuariosWsCliente != null && usuariosWsCliente.Any())
                        throw  new Exception("Existes usuarios ws asociados a la aplicacion");

                    _cnx.AppClientes.Borrar((AppClient) client, true);
                    _cnx.CommitTransaction();
                }
                catch (Exception e)
                {
                    _cnx.RollBackTransaction();
                    throw e;
                }
            });
        }

        /// <summary>
        ///     Dispose the stores
        /// </summary>
        public void Dispose()
        {
        }


        /// <summary>
        ///     Find an active client by id
        /// </summary>
        /// <param name="clientId"/>
        /// <returns/>
        public Task<TClient> FindByIdAsync(string clientId)
        {
            return Task.Run(() =>
            {
                var cliente = _cnx.AppClientes.GetById(clientId);
                // A stored but inactive client is reported the same way as a missing one: the task
                // result is null.
                if ( cliente != null && cliente.Active )
                    return (TClient)cliente;

                return null;
            });
        }
        
        /// <summary>
        ///     Find an active client by name
        /// </summary>
        /// <param name="clientName"/>
        /// <returns/>
        public Task<TClient> FindByNameAsync(string clientName)
        {
            // The active filter is pushed into the query through iActive == 1. If several clients
            // share a name, the first one returned wins, and no match gives null.
            return Task.Run(() => (TClient) _cnx.AppClientes.GetList(c => c.Name == clientName && c.iActive == 1).FirstOrDefault());
        }


        /// <summary>
        ///     Update a client
        /// </summary>
        /// <param name="client"/>
        /// <returns/>
        public Task UpdateAsync(TClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            return Task.Run(() =>
            {
                _cnx.BeginTransaction();
                try
                {
                    _cnx.AppClientes.Actualizar((AppClient) client);
                    _cnx.CommitTransaction();
                }
                catch (Exception e)
                {
                    _cnx.RollBackTransaction();
                    throw e;
                }
            });
        }
    }
}
