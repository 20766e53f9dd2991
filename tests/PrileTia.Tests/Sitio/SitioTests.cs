/*
 * Checks the site's MVC pages, its OAuth token and authorization-code endpoints, and the
 * Administrator actions through the running site. The tests log in with Sitio.Token and create
 * roles, app clients and users with random six-hex-digit suffixes so repeated runs do not collide.
 * They read each change back through the Get actions. Redirects are not followed, so 302 codes and
 * Location headers are asserted directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.Owin;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrileTia.Tests.Sitio
{
    [Collection("Sitio")]
    public class SitioTests
    {
        /// <summary>
        /// Builds a form from alternating names and values: Form("a","1","b","2") gives a=1 and
        /// b=2. An odd count throws on the last name, and a repeated name keeps its last value.
        /// </summary>
        private static Dictionary<string, string> Form(params string[] pares)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pares.Length; i += 2)
                form[pares[i]] = pares[i + 1];
            return form;
        }

        [Fact]
        public async Task Home_VistasYRedirecciones()
        {
            foreach (var ruta in new[] { "Home/Index", "Home/Details/5", "Home/Create", "Home/Edit/5", "Home/Delete/5" })
            {
                var respuesta = await Sitio.Get(ruta);
                Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
                // Each view shows its action name as a heading, so "Home/Edit/5" must contain
                // <h2>Edit</h2>.
                Assert.Contains("<h2>" + ruta.Split('/')[1] + "</h2>", await respuesta.Content.ReadAsStringAsync());
            }
            // Posting to the editing actions redirects to the site root.
            foreach (var ruta in new[] { "Home/Create", "Home/Edit/5", "Home/Delete/5" })
            {
                var respuesta = await Sitio.Post(ruta);
                Assert.Equal(HttpStatusCode.Found, respuesta.StatusCode);
                Assert.Equal("/", respuesta.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public async Task Login_TokenYCodigoDeAutorizacion()
        {
            Assert.False(string.IsNullOrEmpty(await Sitio.Token()));
            // A wrong password gets 400 with the OAuth error invalid_grant.
            var malo = await Sitio.Post("api/Account/Token", Form("grant_type", "password", "username", "admin", "password", "otra", "client_id", "AppPagos", "client_secret", "SecretoPagos"));
            Assert.Equal(HttpStatusCode.BadRequest, malo.StatusCode);
            Assert.Equal("invalid_grant", (string)(await Sitio.Json(malo))["error"]);

            // Requests an authorization code with the site's base address as redirect_uri. Without
            // a token the redirect carries error, and with the admin token it carries code.
            string ruta = "api/Account/Auth?response_type=code&client_id=AppPagos&redirect_uri=" + WebUtility.UrlEncode(Sitio.Cliente.BaseAddress.ToString());
            Assert.Contains("error=", (await Sitio.Get(ruta + "&userId=admin")).Headers.Location.Query);
            Assert.Contains("code=", (await Sitio.Get(ruta + "&userId=admin", await Sitio.Token())).Headers.Location.Query);
            // Basic credentials for another account also authorize. The redirect echoes state, and
            // its code is exchanged at the token endpoint for a token that opens the admin page.
            var pedido = new HttpRequestMessage(HttpMethod.Get, ruta + "&state=xyz");
            pedido.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("codigo:Codigo#2026")));
            var autorizar = await Sitio.Cliente.SendAsync(pedido);
            Assert.Equal(HttpStatusCode.Found, autorizar.StatusCode);
            var query = ReadableStringCollection.Parse(autorizar.Headers.Location.Query);
            Assert.Equal("xyz", query["state"]);
            var canje = Form("grant_type", "authorization_code", "code", query["code"], "client_id", "AppPagos", "client_secret", "SecretoPagos", "redirect_uri", Sitio.Cliente.BaseAddress.ToString());
            var token = await Sitio.Post("api/Account/Token", canje);
            Assert.Equal(HttpStatusCode.OK, token.StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await Sitio.Get("Administrator/Index_0", (string)(await Sitio.Json(token))["access_token"])).StatusCode);
            // Exchanging the same code a second time is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await Sitio.Post("api/Account/Token", canje)).StatusCode);
        }

        [Fact]
        public async Task Administrador_RequiereElRol()
        {
            // Without a token the page answers 401. The admin token opens both views, and each
            // view shows the user name.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Sitio.Get("Administrator/Index_0")).StatusCode);
            string token = await Sitio.Token();
            foreach (var vista in new[] { "Index_0", "PruebaAuth" })
            {
                var respuesta = await Sitio.Get("Administrator/" + vista, token);
                Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
                Assert.Contains("<p>admin</p>", await respuesta.Content.ReadAsStringAsync());
            }

            // A user whose only role is a freshly created one gets a valid token, yet both a view
            // and a data action refuse it with 401.
            string nombre = "sinrol" + Guid.NewGuid().ToString("N").Substring(0, 6);
            await Sitio.Post("Administrator/CreateRole", Form("Name", "rol-" + nombre), token);
            var roles = (await Sitio.Json(await Sitio.Post("Administrator/GetRoles", Form("RolesUser[0].Id", "x"), token)))["lstRoles"];
            string otroRol = (string)roles.Single(r => (string)r["Name"] == "rol-" + nombre)["Id"];
            await Sitio.Post("Administrator/CreateUser", Form("UserName", nombre, "PasswordHash", new PasswordHasher().HashPassword("Clave1"), "RolesUser[0].Id", otroRol, "ClientId", "Pagos"), token);
            string tokenSinRol = await Sitio.Token(nombre, "Clave1");
            Assert.Equal(HttpStatusCode.Unauthorized, (await Sitio.Get("Administrator/Index_0", tokenSinRol)).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Sitio.Post("Administrator/GetUsers", null, tokenSinRol)).StatusCode);
        }

        [Fact]
        public async Task Administrador_RolesClientesYUsuarios()
        {
            string token = await Sitio.Token();
            // Posts a form to an Administrator action with the admin token and parses the JSON
            // reply.
            async Task<JObject> Post(string accion, params string[] form) => await Sitio.Json(await Sitio.Post("Administrator/" + accion, Form(form), token));
            string sufijo = Guid.NewGuid().ToString("N").Substring(0, 6);

            Assert.Equal("Registro grabado correctamente", (string)(await Post("CreateRole", "Name", "rol-" + sufijo))["message"]);
            var rol = (await Post("GetRoles", "RolesUser[0].Id", "x", "RolesUser[0].Name", "x"))["lstRoles"].Single(r => (string)r["Name"] == "rol-" + sufijo);
            await Post("UpdateRole", "Id", (string)rol["Id"], "Name", "rol2-" + sufijo);
            // When the renamed role is passed in RolesUser, GetRoles leaves it out of lstRoles.
            var roles = (await Post("GetRoles", "RolesUser[0].Id", (string)rol["Id"], "RolesUser[0].Name", "rol2-" + sufijo))["lstRoles"];
            Assert.DoesNotContain(roles, r => (string)r["Id"] == (string)rol["Id"]);

            // Client ids are "Cl_" followed by 32 lowercase hex digits. Secrets generated for
            // different keys differ.
            string clientId = (string)(await Post("GenerateClientId"))["clientId"];
            Assert.Matches("^Cl_[0-9a-f]{32}$", clientId);
            Assert.NotEqual((string)(await Post("GenerateSecretId", "key", "a"))["secret"], (string)(await Post("GenerateSecretId", "key", "b"))["secret"]);
            await Post("CreateAppClient", "Id", clientId, "Name", "app-" + sufijo, "Secret", "s", "Active", "true");
            // The update sets uriExternal, which GetAppClients reads back.
            await Post("UpdateAppClient", "Id", clientId, "Name", "app-" + sufijo, "Active", "true", "uriExternal", "http://localhost/cb");
            var cliente = (await Post("GetAppClients"))["lstClients"].Single(c => (string)c["Id"] == clientId);
            Assert.Equal("http://localhost/cb", (string)cliente["uriExternal"]);

            string usuario = "u" + sufijo;
            // The user form names the client by its name, while GetUsers returns the linked client
            // with its generated Id. The role read back carries the renamed name.
            await Post("CreateUser", "UserName", usuario, "PasswordHash", "h", "RolesUser[0].Id", (string)rol["Id"], "ClientId", "app-" + sufijo);
            var creado = (await Post("GetUsers"))["lstUsers"].Single(u => (string)u["UserName"] == usuario);
            Assert.Equal("rol2-" + sufijo, (string)creado["RolesUser"][0]["Name"]);
            Assert.Equal(clientId, (string)creado["appClient"]["Id"]);
            // LockoutEnabled posted as "1" reads back as the number 1.
            await Post("UpdateUser", "Id", (string)creado["Id"], "UserName", usuario, "PasswordHash", "h", "LockoutEnabled", "1", "RolesUser[0].Id", (string)rol["Id"], "ClientId", "app-" + sufijo);
            Assert.Equal(1, (int)(await Post("GetUsers"))["lstUsers"].Single(u => (string)u["UserName"] == usuario)["LockoutEnabled"]);

            // Deletes the user first, then the client, then the role, each confirmed by its
            // message. The user and the client must then be missing from their lists.
            Assert.Equal("Registro Eliminado correctamente", (string)(await Post("DeleteUser", "Id", (string)creado["Id"]))["message"]);
            Assert.Equal("Registro Eliminado correctamente", (string)(await Post("DeleteAppClient", "Id", clientId))["message"]);
            Assert.Equal("Registro Eliminado correctamente", (string)(await Post("DeleteRole", "Id", (string)rol["Id"]))["message"]);
            Assert.DoesNotContain((await Post("GetUsers"))["lstUsers"], u => (string)u["UserName"] == usuario);
            Assert.DoesNotContain((await Post("GetAppClients"))["lstClients"], c => (string)c["Id"] == clientId);
        }
    }
}
