/*
 * Builds OAuth-style request fields, either from an explicit parameter dictionary or from its own
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrileTia.Utilidades.Generales.Entidades.Http.Rest.Modelos
{
    public class GrantAccess
    {
        private Dictionary<string, string> _parametros;
        
        public GrantAccess(Dictionary<string, string> parametros)
        {
            _parametros = parametros;
        }

        public GrantAccess()
        {
            grant_type = string.Empty;
            _parametros = new Dictionary<string, string>();
        }

        public string grant_type { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string refresh_token { get; set; }

        /// <summary>
        /// The argument replaces the stored parameters. Calling without one keeps the dictionary
        /// given to the constructor.
        /// </summary>
        public List<KeyValuePair<string, string>> ToKeyValuePair(Dictionary<string, string> parametros = null)
        {
            Type objeto = typeof(GrantAccess);
            var lstKeyValues = new List<KeyValuePair<string, string>>();

            if (parametros != null)
                _parametros = parametros;
            // With no stored parameters, the method reflects over the public properties of
            // GrantAccess itself, not the runtime type, so subclass properties are skipped. It
            // emits a pair only for values that are not empty. Example: grant_type "password",
            // UserName "u" and the rest null give ("grant_type","password") and ("UserName","u").
            // Because the default grant_type is an empty string, that field is omitted until it is
            // set. Reflection does not guarantee property order.
            if (_parametros == null || !_parametros.Any())
            {
                foreach (var prop in objeto.GetProperties())
                {
                    var valor = Convert.ToString(prop.GetValue(this, null));

                    if (!string.IsNullOrEmpty(valor))
                    {
                        lstKeyValues.Add(new KeyValuePair<string, string>(prop.Name, valor)); 
                    }
                }
            }
            else
            {
                foreach (var parametro in _parametros)
                {
                    lstKeyValues.Add(new KeyValuePair<string, string>(parametro.Key, parametro.Value));
                }
            }
            
            return lstKeyValues;
        }
    }
}
