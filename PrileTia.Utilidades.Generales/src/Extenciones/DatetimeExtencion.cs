using System;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    public static class DatetimeExtencion
    {
        /// <summary>
        /// Calcular la edad cumplida
        /// </summary>
        /// <param name="fecha">Fecha de cumpleaños a evaluar</param>
        /// <returns>Edad</returns>
        public static int CalcularEdad(this DateTime fecha)
        {
            int edad = 0;
            DateTime hoy = DateTime.Today;
            edad = hoy.Year - fecha.Year;
            // The year difference is lowered by one when this year's birthday has not come yet.
            // For example, born 2000-12-31, on 2024-06-01 the result is 23. A future date gives 0.
            if (hoy < fecha.Date.AddYears(edad))
            {
                edad = edad - 1;
            }
            if (edad < 0)
            {
                edad = 0;
            }
            return (edad);
        }
    }
}
