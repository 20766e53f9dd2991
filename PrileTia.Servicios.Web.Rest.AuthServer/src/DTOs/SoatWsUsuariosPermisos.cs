using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;
using System;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs
{
    /// <summary>
    /// Clase que representa la tabla <code>SOAT_WS_USUARIOS_PERMISOS</code> en la BD
    /// </summary>
    [AttrMappingAuthDtos]
    public class SoatWsUsuariosPermisos
    {
        #region Propiedades

        /// <summary>
        /// Dato
        /// <para>
        /// <i><b>Base de datos:</b> <code>ID</code></i></para>
        /// </summary>
        public virtual System.Int64 id { get; set; }
        /// <summary>
        /// Dato
        /// <para>
        /// <i><b>Base de datos:</b> <code>IP</code></i></para>
        /// </summary>
        public virtual String ip { get; set; }
        /// <summary>
        /// Together with ip and method, names the user and method this permission row covers.
        /// </summary>
        public virtual String userName { get; set; }
        public virtual String method { get; set; }
        /// <summary>
        /// Dato
        /// <para>
        /// <i><b>Base de datos:</b> <code>SN_VALIDA</code></i></para>
        /// </summary>
        public virtual System.Int32 snValida { get; set; }
        public virtual Boolean validar
        {
            // Any nonzero snValida counts as true, so 2 or -1 read as enabled; the setter only
            // writes 0 or 1.
            get { return Convert.ToBoolean(snValida); }
            set { snValida = Convert.ToInt32(value); }
        }

        #endregion

        #region Metodos sobrecargados

        /// <summary>
        /// Metodo utilizado para comparar si dos instancias de SoatWsUsuariosPermisos son iguales
        /// </summary>
        /// <param name="obj">la instacia de SoatWsUsuariosPermisos a comparar con esta instancia.</param>
        /// <returns>true si son iguales, false en caso contrario.</returns>
        public override Boolean Equals(Object obj)
        {
            if (obj == null)
                return false;

            SoatWsUsuariosPermisos castObj = obj as SoatWsUsuariosPermisos;

            if (castObj == null)
                return false;

            // Only id decides equality; ip, userName and method are ignored, so two rows for the
            // same method with different ids stay distinct.
            if (id.Equals(castObj.id))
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
            // Matches Equals by hashing id alone; id must not change while the instance is held in
            // a hashed collection.
            return id.GetHashCode();
        }

        #endregion
    }
}
