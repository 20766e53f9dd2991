/*
 * Gets the schema provider from the shared Autofac container and lets it qualify a table name. The
 * container must be built with an IProviderSchema registered before this runs; a null result
 * leaves the name unchanged.
 */
using Autofac;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces;
using PrileTia.Servicios.Web.Rest.AuthServer.Util;
using PrileTia.Utilidades.Generales.Patterns;

namespace PrileTia.Servicios.Web.Rest.AuthServer.Mapping
{

    public class HelperMapping
    {

        public static string GetNombreTabla(string nombre)
        {
            var schema = SingletonProvider<HelperContainerIOC>.Instance.Container.Resolve<IProviderSchema>();

            if(schema !=null)
                nombre = schema.ArmaNombreTabla(nombre);

            return nombre;

        }
    }
}
