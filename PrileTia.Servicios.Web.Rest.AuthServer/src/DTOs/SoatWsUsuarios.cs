using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;
using System;
using Microsoft.AspNet.Identity;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs
{
    /// <summary>
    /// Clase que representa la tabla <code>SOAT_WS_USUARIOS</code> en la BD
    /// </summary>
    [AttrMappingAuthDtos]
    public class SoatWsUsuarios
    {
        #region Constructores

        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public SoatWsUsuarios() { }

        #endregion
        #region Propiedades

        /// <summary>
        /// Identificador (clave) del usuario
        /// <para>
        /// <i><b>Base de datos:</b> <code>ID_USER</code></i></para>
        /// </summary>
        public virtual Int32 idUser { get; set; }
        /// <summary>
        /// Nombre del usuario
        /// <para>
        /// <i><b>Base de datos:</b> <code>USERNAME</code></i></para>
        /// </summary>
        public virtual String userName { get; set; }
        /// <summary>
        /// Prueba para ingresar a la aplicación
        /// <para>
        /// <i><b>Base de datos:</b> <code>PASSWORD</code></i></para>
        /// </summary>
        public virtual String password { get; set; }
        /// <summary>
        /// Indicar si el usuario está habilitado
        /// <para>
        /// <i><b>Base de datos:</b> <code>SN_HABILITADO</code></i></para>
        /// </summary>
        public virtual System.Int32 snHabilitado { get; set; }
        /// <summary>
        /// Identificador (clave) de la IP que le fue asignada al usuario
        /// <para>
        /// <i><b>Base de datos:</b> <code>ID_IP</code></i></para>
        /// </summary>
        public virtual System.Int64? idIp { get; set; }
        /// <summary>
        /// Registro que nos indica a que IP(s) está asociado el usuario
        /// <para>
        /// <i><b>Base de datos:</b> <code>TXT_IP</code></i></para>
        /// </summary>
        public virtual String txtIp { get; set; }
        /// <summary>
        /// Related IP record; idIp holds its key and txtIp a free-text list of addresses.
        /// </summary>
        public virtual SoatWsIp ip { get; set; }
        public virtual bool habilitado
        {
            // Any nonzero snHabilitado reads as true; setting writes only 0 or 1.
            get { return Convert.ToBoolean(snHabilitado); }
            set { snHabilitado = Convert.ToInt32(value); }
        }

        #endregion

        #region Metodos sobrecargados

        /// <summary>
        /// Metodo utilizado para comparar si dos instancias de SoatWsUsuarios son iguales
        /// </summary>
        /// <param name="obj">la instacia de SoatWsUsuarios a comparar con esta instancia.</param>
        /// <returns>true si son iguales, false en caso contrario.</returns>
        public override Boolean Equals(Object obj)
        {
            if (obj == null)
                return false;

            // A null or different type gives false rather than throwing.
            SoatWsUsuarios castObj = obj as SoatWsUsuarios;

            if (castObj == null)
                return false;

            // Equality rests on idUser alone, so two unsaved instances with idUser 0 compare
            // equal.
            if (idUser.Equals(castObj.idUser))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Metodo utilizado para obtener el código hash de esta instancia
        /// </summary>
        /// <returns>integer con el cóodigo hash de esta instancia.</returns>
        public override int GetHashCode()
        {
            // Hash uses the same key as Equals; changing idUser while the object sits in a set or
            // dictionary loses it.
            return idUser.GetHashCode();
        }

        #endregion

        public virtual Int32 snAuthToken { get; set; }
        /// <summary>
        /// Boolean view over snAuthToken: nonzero reads true, and writes store 1 or 0.
        /// </summary>
        public virtual bool authToken
        {
            get { return Convert.ToBoolean(snAuthToken); }
            set { snAuthToken = Convert.ToInt32(value); }
        }
        /// <summary>
        /// When appClient is set, clientId and nomClient may repeat its data; nothing here keeps
        /// them in step.
        /// </summary>
        public virtual AppClient appClient { get; set; }
        public virtual string clientId { get; set; }
        public virtual string nomClient { get; set; }
        public virtual long? codAgente { get; set; }
        public virtual long? codPtoVta { get; set; }
    }
}
