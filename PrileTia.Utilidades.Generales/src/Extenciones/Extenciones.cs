using System;
using System.Linq.Expressions;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    /// <summary>
    /// Extenciones
    /// </summary>
    public static class Extenciones
    {
        /// <summary>
        /// Metodo que me retorna si la fecha es nula los valores mínimos en fecha a nivel de la base de datos
        /// </summary>
        /// <param name="fecha"></param>
        /// <returns></returns>
        public static DateTime RecuperaValorMinimaFecha(this DateTime? fecha)
        {
            // 1900-01-01 stands in for a missing date as the lowest date the database accepts.
            DateTime FechaFinal = new DateTime(1900, 1, 1);
            if (fecha.HasValue)
            {
                FechaFinal = fecha.Value;
            }

            return FechaFinal;
        }

        /// <summary>
        /// Metodo que me retorna el nombre de una Expression
        /// </summary>
        /// <param name="ebody"></param>
        /// <returns></returns>
        private static string GetNameExpression(Expression ebody)
        {
            if (ebody != null)
            {
                MemberExpression mexpresion = ebody as MemberExpression;

                // Value-type members boxed to object arrive wrapped in a Convert node, e.g. () =>
                // edad becomes Convert(edad).
                if (mexpresion == null)
                {
                    // Throws InvalidCastException when the body is neither a member access nor a
                    // unary node, such as a method call.
                    UnaryExpression operators = (UnaryExpression)ebody;
                    mexpresion = operators.Operand as MemberExpression;
                }


                // Throws NullReferenceException when the unary operand is not a member access.
                return mexpresion.Member.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Metodo que me retorna el nombre del objeto pasado en el expression GetName(()=>Nombre objeto)
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static string GetName(this Expression<Func<object>> expression)
        {
            string nombreCampo = string.Empty;

            if (expression != null)
            {
                nombreCampo = GetNameExpression(expression.Body);
            }

            return nombreCampo;
        }

        /// <summary>
        /// Metodo que me retorna el nombre de la property que se pasa en el expression
        /// </summary>
        /// <typeparam name="T">Clase a la que pertenece la Property</typeparam>
        /// <param name="obj">Objeto</param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static string GetName<T>(this T obj, Expression<Func<T, object>> expression) where T : class
        {
            string nombreCampo = string.Empty;

            if (expression != null)
            {
                nombreCampo = GetNameExpression(expression.Body);
            }

            return nombreCampo;
        }

        /// <summary>
        /// Este metodo me retorna el nombre de una variable dentro de la expression
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static string GetName(this object obj, Expression<Func<object>> expression)
        {
            // The instance is ignored; it exists only so the call can be written as an extension.
            return GetName(expression);
        }
    }


}
