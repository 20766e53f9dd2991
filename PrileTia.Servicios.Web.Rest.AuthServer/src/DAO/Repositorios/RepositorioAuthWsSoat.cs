/*
 * A NHibernate-backed repository for the access-control data of the Soat Virtual web API: allowed
 * IPs, API users, per-user permissions, and the list of methods that need authentication. The read
 * queries open their own stateless session from Factory or use the base Session. The writes
 * delegate to the four entity repositories inside a base-class transaction and never throw; they
 * report their outcome through an EstadoProceso. Both constructors finish by calling
 * ConfigMapping, so the mapping libraries are registered on Configuracion before any session is
 * used.
 */
using NHibernate;
using NHibernate.Linq;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using PrileTia.Utilidades.Generales.Extenciones;
using PrileTia.Utilidades.Generales.Entidades;
using PrileTia.Utilidades.Generales.Seguridad;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Repositorios
{
    /// <summary>
    /// Repositorio para la administracion de aspectos para el contreol de seguridad
    /// de acceso al WebApi de Soat Virtual
    /// </summary>
    public class RepositorioAuthWsSoat : RepositorioNHibernate2
    {
       /// <summary>
       /// Entity repositories used by the Add, Update and Borrar methods and by GetUsuario. They
       /// are public settable and are not assigned in this class, so they must be set before those
       /// methods are called.
       /// </summary>
       public IRepositorioEntity<SoatWsUsuarios> Usuarios { get; set; }
       public IRepositorioEntity<SoatWsIp> Ips { get; set; }
       public IRepositorioEntity<SoatWsUsuariosPermisos> Permisos { get; set; }
       public IRepositorioEntity<SoatWsMethod> Metodos { get; set; }
       /// <summary>
       /// Uses the configuration supplied by the caller, then adds this repository's mappings to
       /// it.
       /// </summary>
       public RepositorioAuthWsSoat(ISessionFactoryManagerItem  configuracion):base(configuracion)
       {
           this.ConfigMapping(); 
       }
       /// <summary>
       /// Builds its own configuration, keyed by "repositorio_auth". keyFactory takes the runtime
       /// type name, so a subclass gets a factory key of its own.
       /// </summary>
       public RepositorioAuthWsSoat() 
       {
           Configuracion = new SessionFactoryManagerItem2()
           {
               keyConfiguracion = "repositorio_auth",
               keyFactory = this.GetType().Name
           } ;
           this.ConfigMapping();
       }
       /// <summary>
       /// Registers the mapping types on the current Configuracion and sets its command timeout.
       /// The constructors must call this after Configuracion is assigned.
       /// </summary>
       protected override void ConfigMapping()
       {
           this.Configuracion.AddLibreriaMapping(typeof(SoatWsIpValidasMapping));
           this.Configuracion.AddLibreriaMapping(typeof (SoatWsUsuariosPermisosMapping));
           this.Configuracion.AddLibreriaMapping(typeof(MappingSoatWsMethod));
           this.Configuracion.AddLibreriaMapping(typeof(SoatWsIpValidasMapping));
           
           this.Configuracion.CommandTimeout = 2;   
       }  
       /// <summary>
        /// Consulta una ip especifica validas para acceso a los servicios de Soat Virtual
        /// </summary>
        public SoatWsIp GetIp(string ip)
        {
            // A stateless session is opened and disposed for each call, so the returned entity is
            // not tracked by any session.
            using (IStatelessSession session = this.Factory.OpenStatelessSession())
            {
                // Only enabled rows (iHabilitado == 1) with an exact IP match are considered. All
                // matches are materialized and the first is returned, or null when there are none.
                return session.Query<SoatWsIp>().Where(c => c.ip == ip && c.iHabilitado==1).ToList().FirstOrDefault();
            }
            
        }

        /// <summary>
        /// Consulta la informacion del usuario
        /// </summary>
        public SoatWsUsuarios GetUsuario(string userName)
        {
            // The input is lowercased before the comparison, which lines up with AddUsuario
            // storing names in lowercase. A null userName throws here.
            return Usuarios.GetList (c => c.userName == userName.ToLower()).FirstOrDefault();
        }
        /// <summary>
        /// Consulta la informacion del usuario
        /// </summary>
        public SoatWsUsuarios GetUsuarioIp(string userName,string ip="")
        {
            // This is an inner join on idIp, so a user whose idIp has no matching SoatWsIp row is
            // never returned.
            var list = from a in this.Session.Query<SoatWsUsuarios>()
                       join b in this.Session.Query<SoatWsIp>() on a.idIp equals b.id
                       select new { user = a, ip = b };
            // A blank or whitespace ip means the lookup filters by user name alone. Otherwise the
            // user name and the joined IP text must both match exactly.
            if(!string.IsNullOrWhiteSpace(ip) )
                list = list.Where (c=>c.user.userName==userName && c.ip.ip==ip );
            else
                list = list.Where(c => c.user.userName == userName  );
            var item = list.FirstOrDefault();
            // The joined IP entity and its text are copied onto the user's ip and txtIp so callers
            // get them without another query.
            if (item != null)
            {
                item.user.ip = item.ip;
                item.user.txtIp = item.ip.ip;
            }

            return item?.user;
        }
        /// <summary>
        /// Lista la informacion de usuarios usada para el aseguramiento del ws soat virtual
        /// </summary>
        /// <returns></returns>
        public List<SoatWsUsuarios> ListUsuarios()
        {
            // Uses the same inner join as GetUsuarioIp, so the list leaves out users whose idIp
            // matches no IP row.
            var list = from a in this.Session.Query<SoatWsUsuarios>()
                       join b in this.Session.Query<SoatWsIp>() on a.idIp equals b.id
                       select new { user = a, ip = b };
            // The join is materialized first, so ip and txtIp can be filled on each user in
            // memory.
            var data = list.ToList();
            foreach (var item in data)
            {
                item.user.ip = item.ip;
                item.user.txtIp = item.ip.ip;
            }
            return data.Select(c => c.user).ToList();
        }
        /// <summary>
        /// Valida si el metodo ws es de la lista de los que requieren autenticación
        /// </summary>
        public bool ValidaSiMetodoRqAutenticacion(string ip, string metodo)
        {
            // The result is false when the method table is empty. The match depends only on metodo
            // and the stored rows.
            bool ldValida = false;
            using (IStatelessSession session = this.Factory.OpenStatelessSession())
            {
                var list = session.Query<SoatWsMethod >().ToList ();
                if (list.Any())
                {
                    // A row whose metodo is "*" makes every method require authentication.
                    // Otherwise a case-insensitive substring test applies: with stored
                    // "consultar", the call "ConsultarPoliza" gives
                    // "CONSULTARPOLIZA".Contains("CONSULTAR"), which is true.
                    bool lbTodos = list.Where(c => c.metodo == "*").Any();
                    if (lbTodos)
                        ldValida = true;
                    else
                        ldValida = list.Where(c => metodo.ToUpper().Contains(c.metodo.ToUpper().Trim())).Any ();
                }
            }
            return ldValida;

        }
        /// <summary>
        /// Metodo asociado a la gestion de los permisos
        /// </summary>
        public EstadoProceso BorrarPermiso(SoatWsUsuariosPermisos _permisoCurrent)
        {
            // The delete methods share one pattern. They begin a transaction, delete, and commit.
            // Any exception rolls back and leaves procesadoExitoso false, with the message of the
            // exception returned by RecuperarExceptionInicial in mensaje.
            EstadoProceso ode = new EstadoProceso();
            ode.procesadoExitoso = false;
            this.BeginTransaction();
            try
            {
                this.Permisos.Borrar(_permisoCurrent, true);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }
        /// <summary>
        /// Metodo asociado a la gestion de los ip
        /// </summary>
        public EstadoProceso BorrarIp(SoatWsIp _ip)
        {
            // Same transactional pattern as BorrarPermiso, applied to an IP row.
            EstadoProceso ode = new EstadoProceso();
            ode.procesadoExitoso = false;
            this.BeginTransaction();
            try
            {
                this.Ips.Borrar(_ip, true);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }
        /// <summary>
        /// Metodo asociado a la gestion de los metodos con autenticacion
        /// </summary>
        public EstadoProceso BorrarMetodo(SoatWsMethod _registro)
        {
            // Same transactional pattern, applied to a row of the authenticated-method list.
            EstadoProceso ode = new EstadoProceso();
            ode.procesadoExitoso = false;
            this.BeginTransaction();
            try
            {
                this.Metodos.Borrar(_registro, true);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }
        /// <summary>
        /// Metodo asociado a la gestion de los usuarios
        /// </summary>
        public EstadoProceso BorrarUsuario(SoatWsUsuarios _registro)
        {
            // Same transactional pattern, applied to a user row.
            EstadoProceso ode = new EstadoProceso();
            ode.procesadoExitoso = false;
            this.BeginTransaction();
            try
            {
                this.Usuarios.Borrar(_registro, true);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }

        /// <summary>
        /// Agrega una nueva ip
        /// </summary>
        public EstadoProceso AddIp(SoatWsIp _ip)
        {
            EstadoProceso ode = new EstadoProceso();
            this.BeginTransaction();
            try
            {
                // The duplicate check runs inside the transaction. Throwing here sends control to
                // the catch, which rolls back and returns "registro ya existe" as the message.
                if (Ips.Exists(c => c.ip == _ip.ip))
                    throw new Exception ("registro ya existe");
                this.Ips.Insertar(_ip);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }
        /// <summary>
        /// Actualiza una ip
        /// </summary>
        public EstadoProceso UpdateIp(SoatWsIp _ip)
        {
            // Updates the IP as given, with no duplicate check. A failure rolls back and is
            // reported in mensaje.
            EstadoProceso ode = new EstadoProceso();
            this.BeginTransaction();
            try
            {
                
                this.Ips.Actualizar(_ip);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }
        
        /// <summary>
        /// Agrega un nuevo usuario
        /// </summary>
        public EstadoProceso AddUsuario(SoatWsUsuarios _registro)
        {
            EstadoProceso ode = new EstadoProceso();
            this.BeginTransaction();
            try
            {
                // Names are stored in lowercase, which lets GetUsuario find them
                // case-insensitively. A null userName throws inside the try and comes back as
                // mensaje.
                _registro.userName = _registro.userName.ToLower();
                if (Usuarios.Exists(c => c.userName == _registro.userName ))
                    throw new Exception("registro ya existe");
                // "-999" in clientId is turned into null before saving. UpdateUsuario applies the
                // same rule.
                if (_registro.clientId == "-999")
                    _registro.clientId = null;
                EncryptSymetricManager encrip = new EncryptSymetricManager();
                // The password is replaced by its encrypted form from EncryptSymetricManager
                // before insert.
                _registro.password = encrip.Encriptar(_registro.password);
                this.Usuarios.Insertar(_registro);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }
        /// <summary>
        /// Actualiza la infomacion del usuario
        /// </summary>
        public EstadoProceso UpdateUsuario(SoatWsUsuarios _registro)
        {
            EstadoProceso ode = new EstadoProceso();
            this.BeginTransaction();
            try
            {
                // The "-999" clientId becomes null, as in AddUsuario, and then the record is
                // updated as given.
                if (_registro.clientId == "-999")
                    _registro.clientId = null;
                  
                this.Usuarios.Actualizar(_registro);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }

        
        /// <summary>
        /// Agrega un nuevo metodo
        /// </summary>
        public EstadoProceso AddMetodo(SoatWsMethod _registro)
        {
            EstadoProceso ode = new EstadoProceso();
            this.BeginTransaction();
            try
            {
                // The existence check compares stored names against the lowercased new name, while
                // _registro.metodo itself is inserted unchanged. A null metodo throws and is
                // reported in mensaje.
                if (Metodos.Exists(c => c.metodo == _registro.metodo.ToLower ()))
                    throw new Exception("registro ya existe");
                this.Metodos.Insertar(_registro);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }
        /// <summary>
        /// Actualiza un metodo
        /// </summary>
        public EstadoProceso UpdateMetodo(SoatWsMethod _registro)
        {
            EstadoProceso ode = new EstadoProceso();
            this.BeginTransaction();
            try
            {

                // Updates the method row as given, with the same rollback-and-report handling as
                // the other writes.
                this.Metodos.Actualizar(_registro);
                this.CommitTransaction();
                ode.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                this.RollBackTransaction();
                ode.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return ode;
        }
        /// <summary>
        /// Valida si el metodo requiere de permiso de acceso desde la ip indicada
        /// </summary>
        public bool ValidaSiMetodoRqAutenticacionIp(string ip, string metodo, string usuario = "")
        {
            // The default is true, which is returned when no permission row exists for this IP or
            // "*", or when none of the candidates below matches.
            bool ldValida = true;
            using (IStatelessSession session = this.Factory.OpenStatelessSession())
            {
                // Candidate rows are those for this exact IP plus the wildcard IP "*". The most
                // specific match is then chosen in order: the given user with a matching method,
                // then any user ("*") with a matching method, then the "*"/"*" row.
                var list = session.Query<SoatWsUsuariosPermisos >()
                            .Where (b=>b.ip ==ip  || b.ip=="*")
                            .ToList ();
                if (list.Any())
                {
                    //ordeenamiento acorde a la negacion segun el metodo
                    SoatWsUsuariosPermisos oRegT3=null, oRegT2=null,oRegT1=null,oRegT4 = null;
                    //find caso ip=*,metodo=*,user=*
                    oRegT3 = list.Where(c => c.method == "*" && c.userName == "*").FirstOrDefault();
                    //find caso ip=*,metodo=x,user=*
                    oRegT2 = list.Where(c => metodo.ToUpper().Contains(c.method.ToUpper().Trim()) && c.userName == "*").FirstOrDefault();
                    // The user-specific search runs only when usuario is not empty, and it
                    // compares usuario exactly against userName. A method match is a substring
                    // test: stored "consultar" matches "ConsultarPoliza".
                    if (usuario != "")
                        //find caso ip=*,metodo=x,user=y
                        oRegT4 = list.Where(c => metodo.ToUpper().Contains(c.method.ToUpper().Trim()) && c.userName == usuario).FirstOrDefault();
                    // This chain enforces the precedence. For example, with a "*"/"*" row whose
                    // snValida is false and a row for method "consultar", user "*", snValida true,
                    // the call "ConsultarPoliza" picks the second row and returns true. A stored
                    // method "*" never passes the substring test unless metodo itself contains
                    // "*", so wildcard-method rows are reached only through the "*"/"*" case.
                    if (oRegT4 != null)
                        oRegT1 = oRegT4;
                    if (oRegT1 == null)
                        oRegT1 = oRegT2;

                    if(oRegT1 == null)
                        oRegT1 = oRegT3;


                    //	negar por defecto con *
                    //	ip * , metodo * y usuario *
                    //	negar si compartido (sin usuario)
                    //	ingreso= ip (permitir),metodo(permitir),usuario(compartido)


                    if (oRegT1 != null)
                    {
                        // The chosen row's snValida, passed through Convert.ToBoolean, becomes the
                        // result.
                        ldValida = Convert.ToBoolean(oRegT1.snValida);
                    }

                    
                }
            }
            return ldValida;

        }

        /// <summary>
        /// Returns true when a permission row for this exact IP, with this user or "*" and validar
        /// set, covers the method. There is no wildcard IP here, and the default is false.
        /// </summary>
        public bool ValidaSiMetodoRqAutenticacionUsuario(string ip, string usuario, string metodo)
        {
            bool ldValida = false;
            using (IStatelessSession session = this.Factory.OpenStatelessSession())
            {
                var list = session.Query<SoatWsUsuariosPermisos>()
                            .Where(b => b.ip == ip && (b.userName == usuario || b.userName == "*"))
                            .ToList();
                if (list.Any())
                {
                    // An enabled row with method "*" covers every method. Otherwise an enabled row
                    // whose method is a case-insensitive substring of metodo must exist.
                    bool lbTodos = list.Where(c => c.method == "*" && c.validar).Any();
                    if (lbTodos)
                        ldValida = true;
                    else
                        ldValida = list.Where(c => c.validar && metodo.ToUpper().Contains(c.method.ToUpper().Trim() )).Any ();

                }
            }
            return ldValida;

        }


    }
}
