/*
 * Finds the client's IP address for the current HTTP request, or for the local machine when there
 * is no request. It also compares two objects property by property and converts objects to and
 * from XML text. All members are static and share no state. The only link between methods is that
 * ObtenerIpCliente calls ObtenerIpClienteLocal when HttpContext.Current is null.
 */
using PrileTia.Utilidades.Generales.Extenciones;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web;
using System.Xml.Serialization;

namespace PrileTia.Utilidades.Generales
{
    public static class Comunes
    {
        /// <summary>
        /// Sources are tried in a fixed order, and the first one with a value wins: the header
        /// named by ipkey, then the HTTP_X_FORWARDED_FOR server variable, then REMOTE_ADDR, then
        /// UserHostAddress. The forwarded value is returned as received, not split. If every source
        /// is empty, the result is String.Empty.
        /// </summary>
        public static String ObtenerIpCliente(String ipkey = "")
        {
            String ip = String.Empty;

            if (HttpContext.Current != null)
            {
                // A blank ipkey skips the header lookup, so the default call starts at the
                // forwarded-for variable.
                if (HttpContext.Current.Request.Headers.HasKeys() && !String.IsNullOrWhiteSpace(ipkey) && !String.IsNullOrWhiteSpace(HttpContext.Current.Request.Headers[ipkey]))
                {
                    ip = HttpContext.Current.Request.Headers[ipkey];
                    
                }
                else if (HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
                {
                    ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
                }
                else if (HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"] != null)
                {
                    ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString();
                }
                else if (HttpContext.Current.Request.UserHostAddress != null && HttpContext.Current.Request.UserHostAddress.Length != 0)
                {
                    ip = HttpContext.Current.Request.UserHostAddress;
                }
            }
            else
            {
                return ObtenerIpClienteLocal();
            }
            return ip;
        }

        /// <summary>
        /// Resolves this machine's own host name through DNS and returns the first IPv4 address in
        /// the order DNS lists them. IPv6 entries are skipped.
        /// </summary>
        public static string ObtenerIpClienteLocal()
        {
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }

            // When no IPv4 address exists, callers get this fixed text instead of null, so the
            // result cannot be assumed to parse as an address.
            return "IP Local No Encontrada!";
        }

        /// <summary>
        /// Función generica para comparar valores de propiedades que pertencientes a un mismo objeto
        /// </summary>
        /// <typeparam name="T">Parametro de tipo classe/objeto</typeparam>
        /// <param name="propOlds">Parametro de entrada de tipo clase/objeto </param>
        /// <param name="propNews">Parametro salida de tipo clase/objeto </param>
        /// <returns>
        /// Retorna bolean que indica el resultado de la comparacion entre los valores de las propiedades
        /// </returns>
        public static bool CompararObjetos<T>(T propOlds, T propNews)
        {
            // Properties are paired by name across the runtime types of both objects. Any property
            // with a custom attribute, inherited ones included, is left out. Values are read
            // eagerly by ToList before the loop. A null argument throws when GetType is called.
            var camposModificados = (from oldpropInfo in propOlds.GetType().GetProperties()
                                     join newpropInfo in propNews.GetType().GetProperties() on oldpropInfo.Name equals newpropInfo.Name
                                     select new { oldpropInfo, newpropInfo }
                                         into camposForComparsion
                                         where !camposForComparsion.oldpropInfo.GetCustomAttributes(true).Any()
                                         select new
                                         {
                                             camposForComparsion.oldpropInfo.Name,
                                             OldValue = camposForComparsion.oldpropInfo.GetValue(propOlds, null),
                                             NewValue = camposForComparsion.newpropInfo.GetValue(propNews, null)
                                         }).ToList();

            foreach (var prop in camposModificados)
            {
                // Values are compared as ToString text, with null treated as empty. For example,
                // old null and new "" count as equal, and two different lists of the same type
                // compare by type name.
                string oldValue = prop.OldValue != null ? prop.OldValue.ToString() : string.Empty;
                string newValue = prop.NewValue != null ? prop.NewValue.ToString() : string.Empty;

                // The first differing property returns false. The method returns true when every
                // pair matches or when no properties are paired.
                if (oldValue != newValue)
                    return false;
            }

            return true;
        }

        public static string SerializarXml(object data)
        {
            // The serializer is built from the runtime type of data, not the declared type, so
            // subclasses serialize as themselves. A null data throws here.
            XmlSerializer xmlSerializer = new XmlSerializer(data.GetType());

            StringWriter textWriter = new StringWriter();
            xmlSerializer.Serialize(textWriter, data);

            return textWriter.ToString();
        }

        /// <summary>
        /// Builds a serializer for T and reads the whole string as one T. Malformed XML makes
        /// Deserialize throw InvalidOperationException.
        /// </summary>
        public static T DeseralizarXml<T>(String data) where T : class
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            StringReader textReader = new StringReader(data);
            return xmlSerializer.Deserialize(textReader) as T;
        }
    }
}
