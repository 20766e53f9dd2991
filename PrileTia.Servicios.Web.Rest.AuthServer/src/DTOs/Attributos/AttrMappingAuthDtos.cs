using System;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos
{
    /// <summary>
    /// Attributo generico implementado en los projectos que usan mapeo utilizando la libreria FluentNhibernate, los metodos de mapeo de dichos projectos utilizarán este attributo para obtener reflexivamente todas las clases con attributos modelo del projecto en ejecución, de esta forma iterando las instancias obtenidas registrar la configuracion de mapeo de dichas clases
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AttrMappingAuthDtos : Attribute
    {
    }
}
