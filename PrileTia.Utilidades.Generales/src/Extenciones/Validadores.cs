/*
 * String extension checks for e-mail and mobile-number formats that share one regex helper.
 */
using System.Text.RegularExpressions;
using FluentValidation.Validators;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    public static class Validadores
    {
        public static bool IsMail(this string data)
        {
            // Uses the pattern exposed by FluentValidation's EmailValidator.
            string patron = new EmailValidator().Expression;

            return IsValid(patron, data, RegexOptions.IgnoreCase);
        }

        public static bool IsCelular(this string data)
        {
            // Example: "+573001234567" matches, as an optional plus, a first digit 1-9 and then 3
            // to 14 more digits, i.e. 4 to 15 digits in all; "0123" fails on the leading zero.
            string patron = @"^\+?[1-9]{1}[0-9]{3,14}$";

            return IsValid(patron, data, RegexOptions.IgnoreCase);
        }

        private static bool IsValid(string patron, string data, RegexOptions opciones)
        {
            // Null counts as valid, while empty or whitespace-only text fails before the regex is
            // tried.
            if (data == null)
            {
                return true;
            }

            Regex regex = new Regex(patron, opciones);

            if (string.IsNullOrWhiteSpace(data))
            {
                return false;
            }

            if (!regex.IsMatch(data))
            {
                return false;
            }

            return true;
        }
    }
}
