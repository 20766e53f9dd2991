using System;
using System.Linq;
using System.Reflection;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    /// <summary>
    /// TypeExtencion
    /// </summary>
    public static class TypeExtencion
    {
        /// <summary>
        /// Comprueba que un tipo es de una base específica
        /// </summary>
        /// <param name="tipo">Tipo del cual se validara si es parte de los tipos base @basesTipo.</param>
        /// <param name="basesTipo">Lo que se comprobara si @tipo es de un base específica</param>
        /// <returns>false or true</returns>
        public static bool IsBaseType(this Type tipo, params string[] basesTipo)
        {
            // Walks up the inheritance chain comparing only short type names, so namespaces are
            // ignored and generic names keep their arity suffix, e.g. "List`1".
            if (tipo == null)
            {
                return false;
            }

            if (tipo.BaseType == null)
            {
                return false;
            }

            // The type's own name is never compared, only those of its ancestors.
            if (basesTipo.Contains(tipo.BaseType.Name))
            {
                return true;
            }

            // Recursion ends at System.Object, whose BaseType is null.
            return IsBaseType(tipo.BaseType, basesTipo);
        }

        /// <summary>
        /// Metodo que me recupera el tipo generico de una clase
        /// </summary>
        /// <param name="tipo">Tipo del cual se obtendra el tipo genérico</param>
        /// <returns>El determinado tipo genérico del type propocionado</returns>
        public static Type RecuperarTipoGenerico(this Type tipo)
        {
            Type tipoRetorno = null;

            tipoRetorno = tipo;

            // Non-generic types are returned unchanged; for Dictionary<string,int> only string is
            // returned.
            if (tipo.IsGenericType)
            {
                tipoRetorno = tipo.GetGenericArguments()[0];
            }

            return tipoRetorno;
        }

        /// <summary>
        /// Método que me retorna el tipo genérico de un tipo propocionado y me indica si es del identificativo proporcionado
        /// </summary>
        /// <param name="tipo">Tipo del cual se obtendra el tipo genérico</param>
        /// <param name="tipoGenerico">tipo de clase generica a buscar. IE : IS_EmisionCaratToType203`1</param>
        /// <param name="isTypeGeneric">Bandera que indica si el tipo es del identificativo de la clase genérica</param>
        /// <returns></returns>
        public static Type RecuperarTipoGenerico(this Type tipo, string tipoGenerico, out bool isTypeGeneric)
        {
            Type tipoRetorno = tipo;
            isTypeGeneric = false;
            if (tipo.IsGenericType)
            {
                // The name must include the arity suffix, as in the documented example ending in
                // `1.
                if (tipo.Name == tipoGenerico)
                {
                    isTypeGeneric = true;
                }

                // The first generic argument is returned even when the name did not match; check
                // the out flag.
                tipoRetorno = tipo.GetGenericArguments()[0];
            }

            return tipoRetorno;
        }

        /// <summary>
        /// Metodo que me retorna si un tipo determinado es de un tipoInterfaz
        /// </summary>
        /// <param name="tipo"></param>
        /// <param name="tipoInterfaz"></param>
        /// <returns></returns>
        public static bool IsGenericTypeOf(this Type tipo, Type tipoInterfaz)
        {
            // tipoInterfaz must be an open generic definition such as typeof(List<>); a closed
            // type never matches.
            return tipo.IsGenericType && tipo.GetGenericTypeDefinition() == tipoInterfaz;
        }

        /// <summary>
        /// Metodo que me retorna si un Type es numerico
        /// </summary>
        /// <param name="tipo">Tipo del cual se obtendra el tipo genérico</param>
        /// <returns>true, en caso de que el tipo sea numérico. Caso contrario false</returns>
        public static bool IsTipoNumerico(this Type tipo)
        {
            // Unsigned types, byte and sbyte are not considered numeric here, and Nullable<int>
            // returns false.
            return tipo == typeof(decimal)
                || tipo == typeof(double)
                || tipo == typeof(short)
                || tipo == typeof(int)
                || tipo == typeof(long)
                || tipo == typeof(short)
                || tipo == typeof(float);
        }

        /// <summary>
        /// Este metodo comprueba si un valor es de tipo numerico
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        public static bool IsValorNumerico(this object valor)
        {
            // A null value returns false; boxed values are tested by exact type.
            return (valor is decimal)
                || (valor is double)
                || (valor is short)
                || (valor is int)
                || (valor is long)
                || (valor is short)
                || (valor is float);
        }

    }
}
