using Newtonsoft.Json.Serialization;
using System;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    /// <summary>
    /// Contract resolver that writes an object implementing the interface T (such as an
    /// NHibernate lazy-load proxy) as the type it derives from, so the members of T are left out.
    /// </summary>
    public class ContractResolver<T> : DefaultContractResolver
    {
        protected override JsonContract CreateContract(Type objectType)
        {
            if (typeof(T).IsInterface && typeof(T).IsAssignableFrom(objectType) && objectType.BaseType != null && objectType.BaseType != typeof(object))
                return base.CreateContract(objectType.BaseType);

            return base.CreateContract(objectType);
        }
    }
}
