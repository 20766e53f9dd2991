using System;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    public static class ExepcionExtencion
    {
        /// <summary>
        /// Recupera la exception inicial de existir una containeada
        /// </summary>
        public static Exception RecuperarExceptionInicial(this Exception ex)
        {
            // Walks to the innermost exception. A null argument throws at the loop.
            Exception nEx = ex;

            while (nEx.InnerException != null)
            {
                nEx = nEx.InnerException;
            }

            return nEx;
        }
    }
}
