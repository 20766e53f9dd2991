/*
 * Validates a client's name for the manager. A null, empty or whitespace name adds the error
 * "Name"; otherwise the name is looked up through the manager, and a match with a different Id
 * counts as taken. When the error list is not empty it becomes a failed IdentityResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces;

namespace PrileTia.Servicios.Web.Rest.AuthServer.AspIdentity.Management
{
    public class ClientValidator<TClient, TKey> : IIdentityValidator<TClient> where TClient : class, IClient<TKey> where TKey : IEquatable<TKey>
    {
        private ClientManager<TClient, TKey> Manager { get; set; }

        public ClientValidator(ClientManager<TClient, TKey> manager)
        {
            this.Manager = manager;
        }

        public async Task<IdentityResult> ValidateAsync(TClient item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var errors = new List<string>();
            await ValidateRoleName(item, errors);

            if (errors.Count > 0)
            {
                return IdentityResult.Failed(errors.ToArray());
            }

            return IdentityResult.Success;
        }

        private async Task ValidateRoleName(TClient client, List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(client.Name))
            {
                errors.Add("Name");
            }
            else
            {
                var owner = await this.Manager.FindByNameAsync(client.Name);

                // Example: saving Id "a" named "web" while the store finds "web" under Id "b"
                // fails; found under "a" it is the client itself, so an update that keeps its name
                // passes.
                if (owner != null && !EqualityComparer<TKey>.Default.Equals(owner.Id, client.Id))
                {
                    errors.Add(string.Format("Name {0} is already taken.", client.Name));
                }
            }
        }
    }
}
