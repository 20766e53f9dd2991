/*
 * Holds error codes and message templates as static strings. Callers fill the {n} placeholders
 * with string.Format in the order shown. The fields are public and not readonly, so any code can
 * reassign them at runtime.
 */
using System;

namespace PrileTia.Utilidades.Generales.Constantes
{
    public static class ConstantesError
    {
        //General Constants
         public static String errorNoControladpo = "Se presento el siguiente error Consultando Sise {0}";
         public static String idErrorNoControlado = "-9999";
         public static String errorAseguradoNoFound = "Asegurado Cod {0}, no se encuentra en el sistema ";
         /// <summary>
         /// Takes three parts identifying the policy, in the order {0}, {1}, {2}.
         /// </summary>
         public static String errorPolizaNoFound = "Poliza ({0} - {1} - {2}), no se encuentra en el sistema ";
         /// <summary>
         /// Same three policy parts as above, plus the date in {3}.
         /// </summary>
         public static String errorPolizaNoFoundFecha = "Poliza ({0} - {1} - {2}), no se encuentra en el sistema o no esta vigente en la fecha {3} ";
         public static String errorContraGarantiaNoFoundNroCg = "Contragarantia {0} , no se encuentra en el sistema ";
         public static String errorContraGarantiaNoFoundPol = "Contragarantia asociada a poliza ({0} - {1} - {2}), no se encuentra en el sistema ";
         /// <summary>
         /// Takes the two parts of the radicado as {0} and {1}.
         /// </summary>
         public static String errorPolizaNoFoundRadicado = "No existe Poliza asociada al radicado ({0} - {1}) ";

        /// <summary>
        /// Error identifiers are kept as strings, not numbers, so they are compared as text.
        /// </summary>
        public static String idErrorNoFound = "404";
        public static String errorNoHayDatos = "La Consulta no Devuelve Informacion Intente con otro Filtro";
        public static String errorCoberturas = "Poliza sin Amparos";
        public static String errorconsultaPolizaInter = "Poliza sin Intermediarios";
        public static String errorconsultaPolizaCoaseg = "Poliza sin Coaseg";
        public static String errorCodeudores = "Poliza sin Codeudores";
        public static String errorContragarantias = "Poliza sin Pagare";

        

        public static String errorLimiteCupo = "Usuario Inexistente";
        public static String errorPolizaInexistente = "Poliza inexistente";
        public static String idErrorData = "400";
        public static String idErrorListas = "401";
    }
}
