/*
 * Exercises ServicioAuthenticacion against the test database: users, roles and app clients through
 * its identity managers, authorization codes and refresh tokens that can be taken out once, and
 * web-service users with their IPs and method permissions. Each test opens the service with
 * ServicioAuthenticacion.Crear inside a using block. Each test names what it creates with Nuevo,
 * so rows left from earlier runs don't clash on unique names. The class belongs to the "BD"
 * collection, so xUnit runs it one test at a time alongside the other classes in that collection
 * rather than in parallel with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Tests.DAO;
using PrileTia.Utilidades.Generales.Seguridad;
using Xunit;

namespace PrileTia.Tests.Auth
{
    [Collection("BD")]
    public class ServicioAuthenticacionTests
    {
        /// <summary>
        /// Appends the first 8 of the 32 hex digits of a new GUID to the prefix, e.g. "ana" becomes
        /// "ana" plus 8 lowercase hex characters; 16^8 (about four billion) endings make a repeat
        /// across runs very unlikely.
        /// </summary>
        private static string Nuevo(string prefijo)
        {
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Creates an active client by default with secret "secreto" and any origin; passing activo
        /// 0 gives a client that the lookups in Clientes_ValidacionBusquedasYBorradoBloqueado
        /// expect to be hidden.
        /// </summary>
        private static AppClient CrearCliente(ServicioAuthenticacion servicio, string nombre, int activo = 1)
        {
            var cliente = new AppClient { Id = Nuevo("id"), Name = nombre, Secret = "secreto", iActive = activo, AllowedOrigin = "*" };
            // Blocks on Result because the helper is synchronous; a refused create fails the test
            // here instead of at a later lookup.
            Assert.True(servicio.ClientManagment.CreateAsync(cliente).Result.Succeeded);
            return cliente;
        }

        /// <summary>
        /// The user's life is split over two service instances, so the update and delete run on a
        /// fresh instance that must load the user by id itself.
        /// </summary>
        [Fact]
        public async Task Usuarios_CrearBuscarActualizarYBorrar()
        {
            User usuario;
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                var rol = new Role(Nuevo("rol-"));
                Assert.True((await servicio.RolManagment.CreateAsync(rol)).Succeeded);
                var cliente = CrearCliente(servicio, Nuevo("app"));
                // ClientId holds the client's Name, not its Id, yet FindAppClient and FindAppUsers
                // below are still expected to pair the user with this client.
                usuario = new User { UserName = Nuevo("ana"), RolesUser = new List<Role> { rol }, ClientId = cliente.Name };

                Assert.True((await servicio.UserManagment.CreateAsync(usuario, "Clave123")).Succeeded);

                var porId = await servicio.UserManagment.FindByIdAsync(usuario.Id);
                // Roles comes back as the role names, while RolesUser carried the Role objects on
                // creation; the user also gets a SecurityStamp on creation.
                Assert.Equal(new[] { rol.Name }, porId.Roles);
                Assert.Equal(cliente.Name, porId.ClientId);
                Assert.NotNull(porId.SecurityStamp);
                Assert.Equal(usuario.Id, servicio.FindUserName(usuario.UserName).Id);
                // FindUser checks the password: the right one returns the user, a wrong one
                // returns null.
                Assert.Equal(usuario.Id, servicio.FindUser(usuario.UserName, "Clave123").Id);
                Assert.Null(servicio.FindUser(usuario.UserName, "otra"));
                Assert.Equal(cliente.Id, servicio.FindAppClient(cliente.Id, "secreto", usuario.UserName).Id);
                Assert.Equal(rol.Id, servicio.RepositorioAuthRest.GetRolesUsuarioInfoRol(porId).Single().Id);
                // A second user on a different client proves FindAppUsers filters by client, since
                // only usuario is expected back for cliente.
                var otro = new User { UserName = Nuevo("otro"), RolesUser = new List<Role>(), ClientId = CrearCliente(servicio, Nuevo("app")).Name };
                Assert.True((await servicio.UserManagment.CreateAsync(otro, "Clave123")).Succeeded);
                Assert.Equal(new[] { usuario.Id }, servicio.FindAppUsers(cliente).Select(u => u.Id));
                Assert.Contains(servicio.ListUsers(), u => u.Id == usuario.Id && u.appClient.Id == cliente.Id);
            }
            // Disposing the first instance before this block means the user is read back from
            // storage here.
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                var porId = await servicio.UserManagment.FindByIdAsync(usuario.Id);
                // After this update FindUserName gives null for the name while FindById still
                // returns the user, with no roles and LockoutEnabled 1.
                porId.LockoutEnabled = 1;
                porId.RolesUser = new List<Role>();
                Assert.True((await servicio.UserManagment.UpdateAsync(porId)).Succeeded);
                Assert.Null(servicio.FindUserName(usuario.UserName));
                var actualizado = servicio.UserManagment.FindById(usuario.Id);
                Assert.Empty(actualizado.Roles);
                Assert.Equal(1, actualizado.LockoutEnabled);

                // Once deleted, the user is no longer found by name.
                Assert.True((await servicio.UserManagment.DeleteAsync(actualizado)).Succeeded);
                Assert.Null(servicio.UserManagment.FindByName(usuario.UserName));
            }
        }

        /// <summary>
        /// Covers the create failures: duplicate and invalid names, a malformed id and a client
        /// that doesn't exist.
        /// </summary>
        [Fact]
        public async Task Usuarios_NombreRepetidoIdInvalidoYClienteInexistente()
        {
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                string nombre = Nuevo("luis");
                Assert.True((await servicio.UserManagment.CreateAsync(new User { UserName = nombre, RolesUser = new List<Role>() }, "x")).Succeeded);

                var repetido = await servicio.UserManagment.CreateAsync(new User { UserName = nombre, RolesUser = new List<Role>() }, "x");
                Assert.False(repetido.Succeeded);
                // The duplicate is refused with exactly one error, and that error contains
                // "already taken".
                Assert.Contains("already taken", repetido.Errors.Single());
                // A name with a space is refused; this call uses the CreateAsync overload without
                // a password.
                Assert.False((await servicio.UserManagment.CreateAsync(new User { UserName = "con espacio", RolesUser = new List<Role>() })).Succeeded);
                // The exception must come from the call itself, before any task exists, because
                // Assert.Throws never awaits the discarded task.
                Assert.Throws<ArgumentOutOfRangeException>(() => { var noSeBusca = servicio.UserManagment.FindByIdAsync("no-es-guid"); });

                string sinCliente = Nuevo("eva");
                // A ClientId naming no client makes CreateAsync throw, and the following line
                // checks the user was not stored anyway.
                await Assert.ThrowsAsync<InvalidOperationException>(() => servicio.UserManagment.CreateAsync(new User { UserName = sinCliente, RolesUser = new List<Role>(), ClientId = "no-existe" }));
                Assert.Null(servicio.UserManagment.FindByName(sinCliente));
            }
        }

        /// <summary>
        /// Role names must be unique, and a renamed role keeps its Id and is read back under the
        /// new name.
        /// </summary>
        [Fact]
        public async Task Roles_CrearBuscarActualizarYBorrar()
        {
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                var rol = new Role(Nuevo("rol-"));
                Assert.True((await servicio.RolManagment.CreateAsync(rol)).Succeeded);
                Assert.False((await servicio.RolManagment.CreateAsync(new Role(rol.Name))).Succeeded);

                var leido = servicio.RolManagment.FindById(rol.Id);
                leido.Name = rol.Name + "-b";
                Assert.True((await servicio.RolManagment.UpdateAsync(leido)).Succeeded);
                Assert.Equal(rol.Name + "-b", servicio.RolManagment.FindById(rol.Id).Name);

                Assert.True((await servicio.RolManagment.DeleteAsync(servicio.RolManagment.FindById(rol.Id))).Succeeded);
                // After DeleteAsync the role is no longer found by Id.
                Assert.Null(servicio.RolManagment.FindById(rol.Id));
            }
        }

        [Fact]
        public async Task Clientes_ValidacionBusquedasYBorradoBloqueado()
        {
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                var cliente = CrearCliente(servicio, Nuevo("app"));
                // Both a repeated name and a blank name (one space) are refused.
                Assert.False((await servicio.ClientManagment.CreateAsync(new AppClient { Id = Nuevo("id"), Name = cliente.Name })).Succeeded);
                Assert.False((await servicio.ClientManagment.CreateAsync(new AppClient { Id = Nuevo("id"), Name = " " })).Succeeded);

                // FindAppClient with only an id doesn't check the secret; with a secret it must
                // match, and an inactive client (iActive 0) gives null.
                Assert.Equal(cliente.Id, servicio.FindAppClient(cliente.Id).Id);
                Assert.Equal(cliente.Id, servicio.FindAppClient(cliente.Id, "secreto").Id);
                Assert.Null(servicio.FindAppClient(cliente.Id, "otro"));
                var inactivo = CrearCliente(servicio, Nuevo("app"), 0);
                Assert.Null(servicio.FindAppClient(inactivo.Id));

                var guardado = await servicio.ClientManagment.FindByIdAsync(cliente.Id);
                guardado.uriExternal = "http://localhost/cb";
                Assert.True((await servicio.ClientManagment.UpdateAsync(guardado)).Succeeded);
                Assert.Equal("http://localhost/cb", (await servicio.ClientManagment.FindByIdAsync(cliente.Id)).uriExternal);

                // Linking a web-service user to the client makes its delete throw, and the client
                // must still be found afterwards.
                Assert.True(servicio.RepositorioAuthWsSoat.AddUsuario(new SoatWsUsuarios { userName = Nuevo("ws"), password = "p", clientId = cliente.Id }).procesadoExitoso);
                await Assert.ThrowsAnyAsync<Exception>(async () => await servicio.ClientManagment.DeleteAsync(await servicio.ClientManagment.FindByIdAsync(cliente.Id)));
                Assert.NotNull(servicio.FindAppClient(cliente.Id));

                // ClientManagment.FindByIdAsync hides the inactive client too, while a client with
                // no links is deleted normally.
                Assert.Null(await servicio.ClientManagment.FindByIdAsync(inactivo.Id));
                var libre = CrearCliente(servicio, Nuevo("app"));
                Assert.True((await servicio.ClientManagment.DeleteAsync(await servicio.ClientManagment.FindByIdAsync(libre.Id))).Succeeded);
                Assert.Null(servicio.FindAppClient(libre.Id));
            }
        }

        /// <summary>
        /// The second TryRemove for the same id must set its out value to null, so a code or token
        /// can be consumed only once.
        /// </summary>
        [Fact]
        public void CodigosYRefreshTokens_SeRetiranUnaSolaVez()
        {
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                string idCodigo = Nuevo("c"), idToken = Nuevo("t");
                servicio.AddAuthorizationCode(new AuthorizationCode { Id = idCodigo, ClientId = "app", IssuedUtc = DateTime.UtcNow, ExpiresUtc = DateTime.UtcNow.AddMinutes(1), ProtectedTicket = "ticket" });
                servicio.AddRefreshToken(new RefreshToken { Id = idToken, ClientId = "app", Subject = "ana", IssuedUtc = DateTime.UtcNow, ExpiresUtc = DateTime.UtcNow.AddMinutes(1), ProtectedTicket = "refresh" });

                Assert.True(servicio.TryRemoveAuthorizationCode(idCodigo, out AuthorizationCode codigo));
                Assert.Equal("ticket", codigo.ProtectedTicket);
                servicio.TryRemoveAuthorizationCode(idCodigo, out codigo);
                Assert.Null(codigo);

                Assert.True(servicio.TryRemoveRefreshToken(idToken, out RefreshToken token));
                Assert.Equal("refresh", token.ProtectedTicket);
                servicio.TryRemoveRefreshToken(idToken, out token);
                Assert.Null(token);
            }
        }

        [Fact]
        public void UsuariosWs_IpsPermisosYClaves()
        {
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                var ws = servicio.RepositorioAuthWsSoat;
                // Random third and fourth octets, each 0 to 254, keep this IP apart from earlier
                // runs in most cases; two runs match with chance one in 65025.
                string ip = "10.0." + new Random().Next(255) + "." + new Random().Next(255);
                var soatIp = new SoatWsIp { ip = ip, claveHmac = "k", iHabilitado = 1 };
                Assert.True(ws.AddIp(soatIp).procesadoExitoso);
                string nombre = Nuevo("ws");
                // The user is stored upper-cased and the lower-case name must then be refused as
                // "registro ya existe", so the duplicate check ignores case; FindUserWs below
                // finds it by the lower-case name as well.
                Assert.True(ws.AddUsuario(new SoatWsUsuarios { userName = nombre.ToUpper(), password = "clave-ws", idIp = soatIp.id, snHabilitado = 1 }).procesadoExitoso);
                Assert.Equal("registro ya existe", ws.AddUsuario(new SoatWsUsuarios { userName = nombre, password = "otra" }).mensaje);

                var usuario = servicio.FindUserWs(nombre);
                // The stored password differs from the plain text, and VerPasswordUsrWsSoat
                // recovers the plain text from the stored value.
                Assert.NotEqual("clave-ws", usuario.password);
                Assert.Equal("clave-ws", servicio.VerPasswordUsrWsSoat(usuario.password));
                Assert.True(servicio.ValidaUsrWs(usuario, new NetworkCredential(nombre, "clave-ws")));
                Assert.False(servicio.ValidaUsrWs(usuario, new NetworkCredential(nombre, "otra")));
                // FindUserWsWithIp only finds the user together with its linked IP; any other IP
                // gives null.
                Assert.Equal(ip, servicio.FindUserWsWithIp(nombre, ip).txtIp);
                Assert.Null(servicio.FindUserWsWithIp(nombre, "1.1.1.1"));
                Assert.Contains(servicio.LoadListUsuariosWS(), u => u.userName == nombre && u.txtIp == ip);

                var permiso = new SoatWsUsuariosPermisos { userName = nombre, ip = ip, method = "Emitir", snValida = 1 };
                Assert.True(servicio.AddPermiso(permiso).procesadoExitoso);
                // A second permission with the same user, IP and method is refused.
                Assert.False(servicio.AddPermiso(new SoatWsUsuariosPermisos { userName = nombre, ip = ip, method = "Emitir", snValida = 1 }).procesadoExitoso);
                // "EmitirPoliza" must pass with a permission on "Emitir", so the check is not an
                // exact method-name match; "Anular" has no permission and fails.
                Assert.True(ws.ValidaSiMetodoRqAutenticacionUsuario(ip, nombre, "EmitirPoliza"));
                Assert.False(ws.ValidaSiMetodoRqAutenticacionUsuario(ip, nombre, "Anular"));

                var guardado = servicio.PermisosUsuarioWsSoat(usuario).Single();
                guardado.snValida = 0;
                Assert.True(servicio.UpdatePermiso(guardado).procesadoExitoso);
                // With snValida set to 0 the IP check fails, and the raw query confirms the value
                // reached the table.
                Assert.False(ws.ValidaSiMetodoRqAutenticacionIp(ip, "Emitir", nombre));
                Assert.Equal(0, Convert.ToInt32(BaseDatos.Ejecutar("SELECT snValida FROM SoatWsUsuariosPermisos WHERE userName = '" + nombre + "'")));
                Assert.True(servicio.BorrarPermiso(servicio.PermisosUsuarioWsSoat(usuario).Single()).procesadoExitoso);
                Assert.Empty(servicio.PermisosUsuarioWsSoat(usuario));
            }
        }

        /// <summary>
        /// PasswordHash is built with EncryptSymetricManager.Encriptar, so ValidaUsr must recover
        /// and compare the password; a null user gives false rather than an exception.
        /// </summary>
        [Fact]
        public void ValidaUsr_DescifraElPasswordHash()
        {
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                var usuario = new User { UserName = "u", PasswordHash = new EncryptSymetricManager().Encriptar("secreta") };

                Assert.True(servicio.ValidaUsr(usuario, new NetworkCredential("u", "secreta")));
                Assert.False(servicio.ValidaUsr(usuario, new NetworkCredential("u", "otra")));
                Assert.False(servicio.ValidaUsr(null, new NetworkCredential("u", "secreta")));
            }
        }
    }
}
