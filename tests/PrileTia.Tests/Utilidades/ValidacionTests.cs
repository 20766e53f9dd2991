/*
 * Checks model validation by required attribute and by a FluentValidation validator, the string
 * validators, the ordered rule engine and PrileTiaException. MotorPrueba appends to Orden as each
 * private rule runs, so the tests can see that the MetodoValidacion numbers, not declaration
 * order, set the sequence. MotorDuplicado gives two rules the same number.
 */
using System;
using System.Linq;
using FluentValidation;
using PrileTia.Utilidades.Generales.Atributos;
using PrileTia.Utilidades.Generales.Enumeraciones;
using PrileTia.Utilidades.Generales.Excepciones;
using PrileTia.Utilidades.Generales.Extenciones;
using PrileTia.Utilidades.Generales.Validaciones;
using Xunit;

namespace PrileTia.Tests.Utilidades
{
    public class Solicitud
    {
        [AttrRequerido]
        public string Correo { get; set; }
        [AttrRequerido]
        public DateTime Fecha { get; set; }
        public string Opcional { get; set; }
    }

    public class SolicitudValidator : AbstractValidator<Solicitud>
    {
        public SolicitudValidator()
        {
            RuleFor(x => x.Correo).EmailAddress();
        }
    }

    public class MotorPrueba : MotorValidacionBase<ResultadoValidacionBasic>
    {
        public string Orden = "";
        /// <summary>
        /// When set, Segunda throws after recording itself, so Validar must stop there.
        /// </summary>
        public bool FallaSegunda;

        public MotorPrueba() : base(new ResultadoValidacionBasic()) { }

        /// <summary>
        /// Declared first but numbered 2, so it runs after Primera.
        /// </summary>
        [MetodoValidacion(2)]
        private void Segunda()
        {
            Orden += "2";
            if (FallaSegunda)
                throw new InvalidOperationException("fallo en la segunda");
        }

        [MetodoValidacion(1)]
        private void Primera() { Orden += "1"; }

        [MetodoValidacion(3)]
        private void Tercera() { Orden += "3"; }
    }

    /// <summary>
    /// Two rules share number 1, and the base constructor rejects that with ArgumentException.
    /// </summary>
    public class MotorDuplicado : MotorValidacionBase<ResultadoValidacionBasic>
    {
        public MotorDuplicado() : base(new ResultadoValidacionBasic()) { }

        [MetodoValidacion(1)]
        private void Una() { }

        [MetodoValidacion(1)]
        private void Otra() { }
    }

    public class ValidacionTests
    {
        [Fact]
        public void ValidarModelo_PorAtributoReportaLosRequeridosVacios()
        {
            // Correo is an empty string and Fecha is left at the default DateTime; both count as
            // missing. Opcional has no attribute and is never reported.
            var errores = ClassExtencion.ValidarModelo(new Solicitud { Correo = "" }, typeof(AttrRequerido));

            Assert.Equal(new[] { "Correo", "Fecha" }, errores.Select(e => e.nombreCampoError).OrderBy(n => n));
            Assert.Empty(ClassExtencion.ValidarModelo(new Solicitud { Correo = "a@b.co", Fecha = DateTime.Today }, typeof(AttrRequerido)));
        }

        [Fact]
        public void ValidarModelo_EncuentraElValidadorFluent()
        {
            // With no arguments, ValidarModelo finds SolicitudValidator for the type; only the
            // email rule fails, reporting the property name and the rejected value.
            var error = Assert.Single(new Solicitud { Correo = "no-es-correo" }.ValidarModelo());

            Assert.Equal("Correo", error.nombreCampoError);
            Assert.Equal("no-es-correo", error.dataCampo);
            Assert.Empty(new Solicitud { Correo = "a@b.co" }.ValidarModelo());
        }

        [Fact]
        public void Validadores_CorreoCelularYExpresiones()
        {
            Assert.True("persona@dominio.com".IsMail());
            Assert.False("persona.dominio.com".IsMail());
            Assert.True("+573001234567".IsCelular());
            Assert.False("300-123".IsCelular());
            // A blank string is not a mobile number.
            Assert.False(" ".IsCelular());
            // The pattern only needs to match part of the text.
            Assert.True("abc123".EvaluarExpresionRegular("[0-9]+"));
            // Keeps the first 4 characters.
            Assert.Equal("Aseg", "Aseguradora".Recortar(4));
        }

        [Fact]
        public void Motor_EjecutaLasReglasEnOrdenYSeDetieneEnLaQueFalla()
        {
            var ok = new MotorPrueba();
            Assert.Equal(SEVERIDAD_ERROR.OK, ok.Validar().estado);
            Assert.Equal("123", ok.Orden);

            var falla = new MotorPrueba { FallaSegunda = true };
            // Segunda throws, so Tercera never runs and Orden stays "12"; the result carries
            // ERROR, the method name as the rule and the exception text as the message.
            var resultado = falla.Validar();
            Assert.Equal(SEVERIDAD_ERROR.ERROR, resultado.estado);
            Assert.Equal("Segunda", resultado.regla);
            Assert.Equal("fallo en la segunda", resultado.mensaje);
            Assert.Equal("12", falla.Orden);
            Assert.Throws<ArgumentException>(() => new MotorDuplicado());
        }

        [Fact]
        public void PrileTiaException_ConservaMensajeYCausa()
        {
            var causa = new ArgumentException("causa");
            // The message comes from the second argument, and the cause chain is two levels deep.
            var ex = new PrileTiaException("origen", "mensaje", TIPOSMENSAJELOG.Error, new Exception("medio", causa));

            Assert.Equal("mensaje", ex.Message);
            // The innermost exception is reached by walking the chain, and its message "causa" is
            // what ObtenerMensajeExcepcion returns.
            Assert.Same(causa, PrileTiaException.ObtenerUltimaExcepcion(ex));
            Assert.Equal("causa", PrileTiaException.ObtenerMensajeExcepcion(ex));
        }
    }
}
