namespace PrileTia.DAO.ORM.NH.Infraestructura.Constantes
{
    /// <summary>
    ///     Enumeracion con las constante sde los TIPOS de motor de BD
    /// </summary>
    public enum TIPO_MOTOR_SQL
    {
        /// <summary>
        /// Values are explicit, so reordering the names does not change stored numbers.
        /// </summary>
        SYBASE = 0,
        SQL_SERVER = 1,
        NONE = 2,
        MYSQL = 3,
        SQL_SERVER2012 = 4
    }
}
