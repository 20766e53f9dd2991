using PrileTia.Utilidades.Generales.Entidades;
using FluentValidation.Results;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    /// <summary>
    /// Clase para validar los datos de la clase utilizando Frameworks de validación
    /// </summary>
    public static class ValidacionObj
    {
        /// <summary>
        /// Method for the validation of the objet
        /// </summary>
        /// <typeparam name="T">Tipo de la clase a validar</typeparam>
        /// <param name="registro">Objeto de la clase a validar</param>
        /// <param name="TipoFluentValidator">Si el tipo no se envia realiza la búsqueda de todos las clases que herenden de FluentValidation de 
        /// acuerdo a la clase a validar</param>
        /// <returns>Retorna el listado de errores que se genenraron el en registro</returns>
        public static List<ErrorNivelRegistro> ValidarModelo<T>
            (this T registro, System.Type TipoFluentValidator = null)
        {
            // Collects one entry per FluentValidation failure; stays empty when the record passes
            // or no validator for T is found.
            List<ErrorNivelRegistro> Errores = new List<ErrorNivelRegistro>();
            List<System.Type> listaFluent = new List<System.Type>();

            if (TipoFluentValidator == null)
            {
                // Only direct subclasses of AbstractValidator<T> count; a validator inheriting
                // through an intermediate base class is not found.
                listaFluent.AddRange(typeof(T).Assembly.GetTypes().Where(c =>
                        c.BaseType == typeof(FluentValidation.AbstractValidator<T>)).ToList());

                // The same search is repeated on this library's assembly, so a validator may
                // appear twice when T lives here too; Distinct below removes the duplicate.
                listaFluent.AddRange(Assembly.GetExecutingAssembly().GetTypes().Where(c =>
                        c.BaseType == typeof(FluentValidation.AbstractValidator<T>)).ToList());
            }
            else
            {
                // A supplied type is used as is, but it still must pass the generic-argument check
                // below or nothing is validated.
                listaFluent.Add(TipoFluentValidator);
            }

            foreach (System.Type tipo in listaFluent.Distinct())
            {
                // Compares T with the first generic argument of the validator's base type, e.g.
                // AbstractValidator<Poliza> gives Poliza.
                if (typeof(T) == TypeExtencion.RecuperarTipoGenerico(tipo.BaseType))
                {
                    // Takes the public Validate overload that receives the record itself.
                    MethodInfo metodo = tipo.GetMethods()
                                .Where(c => c.Name == "Validate" && c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType == typeof(T)).FirstOrDefault();

                    // Requires a public parameterless constructor on the validator type.
                    FluentValidation.IValidator<T> validador = Activator.CreateInstance(tipo)
                            as FluentValidation.IValidator<T>;

                    ValidationResult resValidacion = metodo
                            .Invoke(validador, new object[] { registro }) as ValidationResult;

                    // A null result (the invoked overload returned something else) is treated the
                    // same as a valid record.
                    if (resValidacion != null && !resValidacion.IsValid)
                    {
                        foreach (ValidationFailure error in resValidacion.Errors)
                        {
                            ErrorNivelRegistro errNivRegistro = new ErrorNivelRegistro();

                            errNivRegistro.mensajeError = "Error: " + error.ErrorMessage;

                            // Field name and value are appended only when FluentValidation filled
                            // both placeholders; otherwise the entry carries just the message.
                            if (error.FormattedMessagePlaceholderValues != null &&
                                    error.FormattedMessagePlaceholderValues.Any() && error.FormattedMessagePlaceholderValues.ContainsKey("PropertyName")
                                    && error.FormattedMessagePlaceholderValues.ContainsKey("PropertyValue"))
                            {
                                errNivRegistro.nombreCampoError = string.Format("{0}", error.PropertyName);
                                errNivRegistro.dataCampo = string.Format("{0}", error.FormattedMessagePlaceholderValues["PropertyValue"]);

                                errNivRegistro.mensajeError += string.Format(" Campo:{0} : Valor:{1}", errNivRegistro.nombreCampoError, errNivRegistro.dataCampo);
                            }

                            Errores.Add(errNivRegistro);
                        }
                    }

                    // Only the first matching validator runs, so when several exist for T the
                    // others are never applied.
                    break;
                }
            }

            return Errores;
        }
    }
}
