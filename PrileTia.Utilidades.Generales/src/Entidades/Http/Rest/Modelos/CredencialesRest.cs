/*
 * Holds REST credentials plus a dictionary of extra parameters.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrileTia.Utilidades.Generales.Entidades.Http.Rest.Modelos
{
    public class CredencialesRest
    {
        private Dictionary<string, string> _parametros;

        public CredencialesRest()
        {
            _parametros = new Dictionary<string, string>();
        }

        /// <summary>
        /// The given dictionary is stored by reference, so later changes by the caller show
        /// through, and GetParametros returns that same live instance.
        /// </summary>
        public CredencialesRest(Dictionary<string, string> parametros)
        {
            _parametros = parametros;
        }
        public string UserName { get; set; }
        public string Password { get; set; }

        public string client_id { get; set; }
        public string client_secret { get; set; }

        public string tokenEndPoint { get; set; }

        public void LimpiarParametros()
        {
            _parametros = new Dictionary<string, string>();
        }

        /// <summary>
        /// Replaces any existing value for key by removing it first, which avoids Add's
        /// duplicate-key exception. With soloSiExiste true, the call does nothing unless the
        /// dictionary already holds at least one entry, whatever key that entry has.
        /// </summary>
        public void AddParametro(string key, string valor, bool soloSiExiste = false)
        {
            bool procesaParametro = true;

            if (soloSiExiste && (_parametros == null || !_parametros.Any()))
            {
                procesaParametro = false;
            }

            if (procesaParametro)
            {
                if (_parametros.ContainsKey(key))
                {
                    _parametros.Remove(key);
                }

                _parametros.Add(key, valor);
            }
        }

        public Dictionary<string, string> GetParametros()
        {
            return _parametros;
        }
    }
}
