using System;
using System.Linq;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Constantes
{
    /// <summary>
    /// Extenciones estaticas de enum de nhibernate
    /// </summary>
    #pragma warning disable 1591
    public static class EnumExtensionsNH
    {
        /// <summary>
        /// Recuperar tipo de motor de bd a partir de string con el name del tipo
        /// </summary>
        /// <param name="name">Nombre enum</param>
        /// <returns></returns>
        public static TIPO_MOTOR_SQL GetValueFromString(string name)
        {
            // NONE is returned when no member matches.
            TIPO_MOTOR_SQL result = TIPO_MOTOR_SQL.NONE;

            var theList = (from TIPO_MOTOR_SQL s in Enum.GetValues(typeof(TIPO_MOTOR_SQL))
                           select s).ToList();

            foreach (TIPO_MOTOR_SQL item in theList)
            {

                // Matching ignores case, so "sybase" and "SYBASE" both give SYBASE; a null name
                // throws NullReferenceException.
                if (name.ToLower() == item.ToString().ToLower())
                {
                    result = item;
                    break;
                }

            }



            return result;

        }
    }

}
#pragma warning restore 1591
