/*
 * Drives the authorization server pipeline from ConfigureSeguridadAppOwinServer in-process: each
 * request is an OwinContext passed straight to the built app function. Each test first creates a
 * client and a user with ServicioAuthenticacion. It then posts forms to /api/Account/Token or
 * calls /api/Account/Auth, and reads the status, the JSON, the redirect Location or the
 * authenticated principal. Stored tokens and codes are checked with BaseDatos.Ejecutar. Password
 * and refresh grants, authorization codes, error replies and a client-only pipeline accepting the
 * same bearer tokens are covered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;
using Newtonsoft.Json.Linq;
using Owin;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;
using PrileTia.Tests.DAO;
using PrileTia.Utilidades.Generales.Seguridad;
using Xunit;

namespace PrileTia.Tests.Seguridad
{
    /// <summary>Requests through the security library's own OWIN set-up, against MariaDB.</summary>
    [Collection("BD")]
    public class OAuthTests
    {
        private const string Clave = "Clave#123";
        /// <summary>
        /// The pipeline the constructor builds once per test instance.
        /// </summary>
        private readonly Func<IOwinContext, Task> _servidor;
        private readonly string _sufijo = Guid.NewGuid().ToString("N").Substring(0, 8);

        public OAuthTests()
        {
            var app = new AppBuilder();
            // Builds the full server pipeline with default OpcionesImplServer, then compiles it
            // into a single function.
            ConfiguracionServerAuth.ConfigureSeguridadAppOwinServer(app, new OpcionesImplServer());
            _servidor = app.Build();
        }

        /// <summary>
        /// Creates a client with random Id and Name, secret secreto, one-hour token lifetimes and a
        /// localhost callback; the flags switch off activity, the password flow or make state
        /// required.
        /// </summary>
        private AppClient Cliente(ServicioAuthenticacion servicio, bool requiereState = false, bool activo = true, bool flujoPassword = true)
        {
            var cliente = new AppClient
            {
                Id = "app" + Guid.NewGuid().ToString("N").Substring(0, 8), Name = "App " + Guid.NewGuid().ToString("N"), Secret = "secreto", Active = activo,
                AllowFlowPassword = flujoPassword, AllowFlowCode = true, AllowRefreshToken = true, RequireStatusCode = requiereState,
                AccessTokeLifeTime = 3600, RefreshTokenLifeTime = 3600, AuthCodeLifeTime = 60, uriExternal = "http://localhost/cb", AllowedOrigin = "*"
            };
            Assert.True(servicio.ClientManagment.CreateAsync(cliente).Result.Succeeded);
            return cliente;
        }

        private string Usuario(ServicioAuthenticacion servicio, AppClient cliente, bool claveCifrada = false)
        {
            var rol = new Role("rol-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Assert.True(servicio.RolManagment.CreateAsync(rol).Result.Succeeded);
            // The user is tied to the client by its Name, not its Id, and holds a single new role.
            var usuario = new User { UserName = "u" + Guid.NewGuid().ToString("N").Substring(0, 8), RolesUser = new List<Role> { rol }, ClientId = cliente.Name };
            // With claveCifrada the hash is set to the symmetric encryption of the password and
            // the user is created without one; otherwise the password goes through CreateAsync.
            if (claveCifrada)
            {
                usuario.PasswordHash = new EncryptSymetricManager().Encriptar(Clave);
                Assert.True(servicio.UserManagment.CreateAsync(usuario).Result.Succeeded);
            }
            else
                Assert.True(servicio.UserManagment.CreateAsync(usuario, Clave).Result.Succeeded);
            return usuario.UserName;
        }

        private static async Task<OwinContext> Enviar(Func<IOwinContext, Task> app, string metodo, string ruta, string form = null, string autorizacion = null)
        {
            var contexto = new OwinContext();
            // The route is split at the first '?', because OWIN keeps Path and QueryString apart.
            int q = ruta.IndexOf('?');
            contexto.Request.Method = metodo;
            contexto.Request.Path = new PathString(q < 0 ? ruta : ruta.Substring(0, q));
            contexto.Request.QueryString = q < 0 ? string.Empty : ruta.Substring(q + 1);
            if (autorizacion != null)
                contexto.Request.Headers["Authorization"] = autorizacion;
            // The form, when given, becomes the UTF-8 request body.
            if (form != null)
                contexto.Request.Body = new MemoryStream(Encoding.UTF8.GetBytes(form));
            // The app runs to completion on this context; callers then read its Response and
            // Request.User.
            await app(contexto);
            return contexto;
        }

        private static JObject Json(OwinContext contexto)
        {
            // Reads the response body, which must be a MemoryStream, as UTF-8 JSON.
            return JObject.Parse(Encoding.UTF8.GetString(((MemoryStream)contexto.Response.Body).ToArray()));
        }

        private static string Basic(string usuario, string clave)
        {
            // Basic scheme value: base64 of user:password encoded as UTF-8.
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(usuario + ":" + clave));
        }

        private Task<OwinContext> Token(string form)
        {
            return Enviar(_servidor, "POST", "/api/Account/Token", form);
        }

        [Fact]
        public async Task PasswordYRefresh_DanTokensYElRefreshSeUsaUnaVez()
        {
            string usuario;
            AppClient cliente;
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                cliente = Cliente(servicio);
                usuario = Usuario(servicio, cliente);
            }

            // Password grant with the client secret; the password is URL-encoded because it
            // contains #.
            var respuesta = await Token("grant_type=password&username=" + usuario + "&password=" + WebUtility.UrlEncode(Clave) + "&client_id=" + cliente.Id + "&client_secret=secreto");
            Assert.Equal(200, respuesta.Response.StatusCode);
            var json = Json(respuesta);
            Assert.Equal("bearer", (string)json["token_type"]);
            Assert.Equal(usuario, (string)json["userName"]);
            // expires_in must lie no more than 100 seconds below the client's 3600.
            Assert.InRange((long)json["expires_in"], 3500, 3600);
            string refresh = (string)json["refresh_token"];
            // The refresh token id is stored with the user as subject.
            Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM RefreshTokens WHERE Id = '" + refresh + "' AND Subject = '" + usuario + "'"));

            var protegido = await Enviar(_servidor, "GET", "/api/pms/x", null, "Bearer " + (string)json["access_token"]);
            Assert.Equal(usuario, protegido.Request.User.Identity.Name);
            // The user has exactly one role, so exactly one role claim appears.
            Assert.Single(protegido.Request.User.Claims, c => c.Type == ClaimTypes.Role);

            // Refreshing issues a different access token and deletes the old refresh row, so the
            // same refresh token sent again gets 400 token_invalido.
            var renovado = await Token("grant_type=refresh_token&refresh_token=" + refresh + "&client_id=" + cliente.Id);
            Assert.Equal(200, renovado.Response.StatusCode);
            Assert.NotEqual((string)json["access_token"], (string)Json(renovado)["access_token"]);
            Assert.Equal(0L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM RefreshTokens WHERE Id = '" + refresh + "'"));

            var reusado = await Token("grant_type=refresh_token&refresh_token=" + refresh + "&client_id=" + cliente.Id);
            Assert.Equal(400, reusado.Response.StatusCode);
            Assert.Equal("token_invalido", (string)Json(reusado)["error"]);
        }

        [Fact]
        public async Task CodigoDeAutorizacion_RedirigeConCodigoQueSeCanjeaUnaVez()
        {
            string usuario;
            AppClient cliente;
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                cliente = Cliente(servicio, requiereState: true);
                usuario = Usuario(servicio, cliente, claveCifrada: true);
            }

            // Credentials come in the Basic header; this client requires state, which must come
            // back in the redirect along with the code.
            var autorizar = await Enviar(_servidor, "GET", "/api/Account/Auth?response_type=code&client_id=" + cliente.Id + "&redirect_uri=http%3A%2F%2Flocalhost%2Fcb&state=xyz", null, Basic(usuario, Clave));
            Assert.Equal(302, autorizar.Response.StatusCode);
            var destino = new Uri(autorizar.Response.Headers["Location"]);
            var query = ReadableStringCollection.Parse(destino.Query);
            Assert.Equal("http://localhost/cb", destino.GetLeftPart(UriPartial.Path));
            Assert.Equal("xyz", query["state"]);
            // The issued code is stored in AuthorizationCodes.
            Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM AuthorizationCodes WHERE Id = '" + query["code"] + "'"));

            // The exchange repeats the client secret, redirect_uri and state; the same form sent a
            // second time must be refused with 400.
            string canje = "grant_type=authorization_code&code=" + query["code"] + "&client_id=" + cliente.Id + "&client_secret=secreto&redirect_uri=http%3A%2F%2Flocalhost%2Fcb&state=xyz";
            var token = await Token(canje);
            Assert.Equal(200, token.Response.StatusCode);
            var identidad = (await Enviar(_servidor, "GET", "/api/x", null, "Bearer " + (string)Json(token)["access_token"])).Request.User;
            // The identity from a code exchange carries a _claim_user_name claim holding the user
            // name.
            Assert.Contains(identidad.Claims, c => c.Type == "_claim_user_name" && c.Value == usuario);

            Assert.Equal(400, (await Token(canje)).Response.StatusCode);
        }

        [Fact]
        public async Task CodigoDeAutorizacion_RechazaSinCredencialesOState()
        {
            string usuario;
            AppClient cliente;
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                cliente = Cliente(servicio, requiereState: true);
                usuario = Usuario(servicio, cliente, claveCifrada: true);
            }
            // The base route carries no state, so each case adds it where needed.
            string ruta = "/api/Account/Auth?response_type=code&client_id=" + cliente.Id + "&redirect_uri=http%3A%2F%2Flocalhost%2Fcb";

            // Each failure redirects with the error in the Location query, form-encoded with + for
            // spaces.
            var sinState = await Enviar(_servidor, "GET", ruta, null, Basic(usuario, Clave));
            Assert.Contains("error=se+requiere+el+codigo+de+estado", sinState.Response.Headers["Location"]);
            var claveMala = await Enviar(_servidor, "GET", ruta + "&state=s", null, Basic(usuario, "otra"));
            Assert.Contains("error=usuario+no+es+valido", claveMala.Response.Headers["Location"]);
            // No header, a user name in the query only, and a Basic value that is not valid base64
            // are all refused alike.
            foreach (var sinBasic in new[] { await Enviar(_servidor, "GET", ruta + "&state=s"), await Enviar(_servidor, "GET", ruta + "&state=s&userId=" + usuario),
                                             await Enviar(_servidor, "GET", ruta + "&state=s", null, "Basic ###") })
                Assert.Contains("error=Se+requiere+autenticacion+basica", sinBasic.Response.Headers["Location"]);
        }

        [Fact]
        public async Task Token_ErroresDeClienteYUsuario()
        {
            string usuario, usuarioSinPassword, usuarioConState;
            AppClient cliente, inactivo, sinPassword, conState;
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                cliente = Cliente(servicio);
                usuario = Usuario(servicio, cliente);
                inactivo = Cliente(servicio, activo: false);
                sinPassword = Cliente(servicio, flujoPassword: false);
                conState = Cliente(servicio, requiereState: true);
                usuarioSinPassword = Usuario(servicio, sinPassword);
                usuarioConState = Usuario(servicio, conState);
            }
            // Builds a password-grant form for the given client id, secret and password, always
            // with usuario as the user name.
            string Pedido(string id, string secreto, string clave) => "grant_type=password&username=" + usuario + "&password=" + WebUtility.UrlEncode(clave) + "&client_id=" + id + "&client_secret=" + secreto;

            // A missing client_secret gives invalid_clientSecret, a wrong secret invalid_clientId,
            // and a wrong password invalid_grant.
            Assert.Equal("invalid_clientSecret", (string)Json(await Token("grant_type=password&username=" + usuario + "&password=x&client_id=" + cliente.Id))["error"]);
            Assert.Equal("invalid_clientId", (string)Json(await Token(Pedido(cliente.Id, "otro", Clave)))["error"]);
            Assert.Equal("invalid_grant", (string)Json(await Token(Pedido(cliente.Id, "secreto", "mala")))["error"]);
            // An inactive client is rejected as invalid_clientId even on a refresh grant.
            Assert.Equal("invalid_clientId", (string)Json(await Token("grant_type=refresh_token&refresh_token=x&client_id=" + inactivo.Id))["error"]);

            // Replace swaps in the user bound to each restricted client; a client without the
            // password flow gets grant_type no es valido, and one requiring state gets Se requiere
            // el state code.
            Assert.Equal("grant_type no es valido", (string)Json(await Token(Pedido(sinPassword.Id, "secreto", Clave).Replace(usuario, usuarioSinPassword)))["error_description"]);
            Assert.Equal("Se requiere el state code", (string)Json(await Token(Pedido(conState.Id, "secreto", Clave).Replace(usuario, usuarioConState)))["error_description"]);
        }

        [Fact]
        public async Task ServidorCliente_AceptaElMismoTokenBearer()
        {
            string usuario;
            AppClient cliente;
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                cliente = Cliente(servicio);
                usuario = Usuario(servicio, cliente);
            }
            // The token is obtained from the full server.
            string token = (string)Json(await Token("grant_type=password&username=" + usuario + "&password=" + WebUtility.UrlEncode(Clave) + "&client_id=" + cliente.Id + "&client_secret=secreto"))["access_token"];

            var app = new AppBuilder();
            // A second pipeline with only bearer validation.
            ConfiguracionServerAuth.ConfigureSeguridadAppOwinClientServer(app);
            var soloBearer = app.Build();

            Assert.Equal(usuario, (await Enviar(soloBearer, "GET", "/api/x", null, "Bearer " + token)).Request.User.Identity.Name);
            // Changing the last four characters makes validation fail, leaving no user on the
            // request.
            Assert.Null((await Enviar(soloBearer, "GET", "/api/x", null, "Bearer " + token.Substring(0, token.Length - 4) + "AAAA")).Request.User);
            var token404 = await Enviar(soloBearer, "POST", "/api/Account/Token", "grant_type=password");
            // The client-only pipeline has no token endpoint, so the request passes through
            // uncompleted.
            Assert.False(token404.RequestCompleted);
        }
    }
}
