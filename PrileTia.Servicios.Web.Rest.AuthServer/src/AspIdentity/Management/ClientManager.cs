/*
 * Manages clients over a pluggable store. Create and update first run the configured validator and
 * write to the store only if validation succeeds, while delete and the lookups go straight to the
 * store. The constructor installs a default ClientValidator that calls back into this manager's
 * FindByNameAsync, so validation reads the same store it protects. Every public operation except
 * Dispose checks the disposed flag first, and disposing the manager also disposes its store. The
 * one-parameter subclass fixes the key type to string.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces;

namespace PrileTia.Servicios.Web.Rest.AuthServer.AspIdentity.Management
{
    public class ClientManager<TClient>
        : ClientManager<TClient, string> where TClient : class, IClient<string>
    {
        public ClientManager(IClientStore<TClient, string> store)
            : base(store)
        {
        }
    }

    public class ClientManager<TClient, TKey> : IDisposable
        where TClient : class, IClient<TKey>
        where TKey : IEquatable<TKey>
    {
        /// <summary>
        /// Set by Dispose(bool); once true, every operation that calls ThrowIfDisposed throws
        /// ObjectDisposedException.
        /// </summary>
        private bool _disposed;
        private IIdentityValidator<TClient> _roleValidator;

        public ClientManager(IClientStore<TClient, TKey> store)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }
            this.Store = store;

            // The default validator looks names up through this manager, so it is built only after
            // Store is assigned; another validator can replace it through the ClientValidator
            // property.
            this.ClientValidator = new ClientValidator<TClient, TKey>(this);
        }

        protected IClientStore<TClient, TKey> Store { get; private set; }

        public IIdentityValidator<TClient> ClientValidator
        {
            get
            {
                return _roleValidator;
            }
            set
            {
                // Rejecting null lets CreateAsync and UpdateAsync call ValidateAsync without
                // checking for null.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _roleValidator = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual async Task<IdentityResult> CreateAsync(TClient role)
        {
            ThrowIfDisposed();
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }
            // A failed result is returned as it is, errors included, and nothing is written; a
            // successful write returns Success, and store failures come out as exceptions.
            IdentityResult result = await ClientValidator.ValidateAsync(role);
            if (!result.Succeeded)
            {
                return result;
            }
            await Store.CreateAsync(role);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> UpdateAsync(TClient client)
        {
            ThrowIfDisposed();

            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            IdentityResult result = await ClientValidator.ValidateAsync(client);
            if (!result.Succeeded)
            {
                return result;
            }
            await this.Store.UpdateAsync(client);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> DeleteAsync(TClient client)
        {
            ThrowIfDisposed();
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            // Deletion skips validation, so a failure in the store surfaces only as an exception,
            // not as a failed IdentityResult.
            await Store.DeleteAsync(client);
            return IdentityResult.Success;
        }

        public virtual async Task<bool> RoleExistsAsync(string clientName)
        {
            ThrowIfDisposed();
            if (clientName == null)
            {
                throw new ArgumentNullException("clientName");
            }

            // A client exists when the name lookup returns non-null.
            return (await FindByNameAsync(clientName)) != null;
        }

        public virtual async Task<TClient> FindByIdAsync(TKey clientId)
        {
            ThrowIfDisposed();
            // The id is not checked for null, because TKey may be a value type.
            return await Store.FindByIdAsync(clientId);
        }

        public virtual async Task<TClient> FindByNameAsync(string clientName)
        {
            ThrowIfDisposed();
            if (clientName == null)
            {
                throw new ArgumentNullException("clientName");
            }
            return await Store.FindByNameAsync(clientName);
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The store is disposed only on the first call made with disposing true; any later
            // call just leaves the flag set.
            if (disposing && !_disposed)
            {
                Store.Dispose();

            }

            _disposed = true;
        }
    }
}
