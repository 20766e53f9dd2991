/*
 * Declares the asynchronous persistence contract the manager relies on: create, update and delete
 * of a client, plus lookups by id or by name, with the store disposable by its owner. The second
 * interface fixes the key type to string.
 */
using System;
using System.Threading.Tasks;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces
{
    public interface IClientStore<TClient, in TKey> : IDisposable where TClient : IClient<TKey>
    {
        Task CreateAsync(TClient client);

        Task DeleteAsync(TClient client);

        Task<TClient> FindByIdAsync(TKey clientId);

        Task<TClient> FindByNameAsync(string clientName);

        Task UpdateAsync(TClient client);
    }

    /// <summary>
    /// Client store keyed by string ids.
    /// </summary>
    public interface IClientStore<TClient> : IClientStore<TClient, string> where TClient : IClient<string>
    {
    }
}
