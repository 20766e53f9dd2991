/*
 * Provides the JSON serializer settings that JsonExtencion builds for the NHibernate proxy
 * interface, in a form that can be passed as the settings argument of ConfiguraWebApi.
 */
using Newtonsoft.Json;

using NHibernate.Proxy;
using PrileTia.Utilidades.Generales.Extenciones;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Configuracion
{
    public class ConfiguracionJsonSerializer
    {
        public static JsonSerializerSettings Settings()
        {
            return JsonExtencion.Settings<INHibernateProxy>();
        }
    }
}
