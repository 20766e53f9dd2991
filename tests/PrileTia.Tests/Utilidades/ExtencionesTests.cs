/*
 * Checks extension methods that map data tables and name-value collections onto objects, read
 * attributes by reflection, fill text templates from properties, build the shared culture and hand
 * out singletons. Registro is the target type: Nombre carries a DescTituloMapExcel title, while
 * the other properties are matched by their own names.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using PrileTia.Utilidades.Generales.Atributos;
using PrileTia.Utilidades.Generales.Constantes;
using PrileTia.Utilidades.Generales.Entidades;
using PrileTia.Utilidades.Generales.Entidades.Http.Rest.Modelos;
using PrileTia.Utilidades.Generales.Enumeraciones;
using PrileTia.Utilidades.Generales.Extenciones;
using PrileTia.Utilidades.Generales.Patterns;
using Xunit;

namespace PrileTia.Tests.Utilidades
{
    /// <summary>
    /// Fila and Estado are not read from columns; ConveterToClass fills them through the selectors
    /// passed to it.
    /// </summary>
    public class Registro
    {
        [DescTituloMapExcel("NOMBRE")]
        public string Nombre { get; set; }
        public int? Cantidad { get; set; }
        public decimal Valor { get; set; }
        public int Fila { get; set; }
        public int Estado { get; set; }
    }

    public class ExtencionesTests
    {
        [Fact]
        public void ConveterToClass_MapeaFilasYReportaErroresPorFila()
        {
            var tabla = new DataTable();
            tabla.Columns.Add("NOMBRE");
            tabla.Columns.Add("Cantidad");
            tabla.Columns.Add("Valor");
            tabla.Rows.Add(" Ana ", "3", "10.5");
            tabla.Rows.Add("Luis", "tres", "1");
            tabla.Rows.Add("Eva", "99999999999", "2");
            var errores = new List<ErrorNivelRegistro>();
            var r = new Registro();

            // The last two lambdas only point at Fila and Estado; r itself is never filled.
            // Per-row failures are added to errores instead of stopping the mapping.
            var lista = tabla.ConveterToClass<Registro>(errores, false, typeof(DescTituloMapExcel), () => r.Fila, () => r.Estado).ToList();

            Assert.Equal(3, lista.Count);
            Assert.Equal("Ana", lista[0].Nombre);
            Assert.Equal(3, lista[0].Cantidad);
            Assert.Equal(10.5m, lista[0].Valor);
            Assert.Equal(new[] { 1, 2, 3 }, lista.Select(x => x.Fila));
            // Trace: " Ana " is trimmed and converts cleanly, so its Estado is 1. "tres" is not a
            // number and 99999999999 is beyond the int range, so rows 2 and 3 stay in the list
            // with Estado 2 and also appear in errores. Fila counts from 1.
            Assert.Equal(new[] { 1, 2, 2 }, lista.Select(x => x.Estado));
            Assert.Equal(new[] { 2, 3 }, errores.Select(e => e.fila));
        }

        [Fact]
        public void MapearClaseString_AceptaValoresNoConvertibles()
        {
            var id = Guid.NewGuid();
            // Each [Name] in the template matches the pattern with {0} replaced by a property name
            // and is swapped for that value; the Guid checks that a value with no simple
            // conversion still prints.
            Assert.Equal("id " + id + " de Ana", new { Id = id, Nombre = "Ana" }.MapearClaseString("id [Id] de [Nombre]", @"\[{0}\]"));
        }

        [Fact]
        public void CultureInfoGeneral_AgrupaConComaYLeeLoQueEscribe()
        {
            var cultura = Constante.CultureInfoGeneral();
            string texto = 1234567.5m.ToString("N1", cultura);

            // Thousands are grouped with commas and the decimal mark is a period, and parsing with
            // the same culture gives back the exact value.
            Assert.Equal("1,234,567.5", texto);
            Assert.Equal(1234567.5m, decimal.Parse(texto, cultura));
        }

        [Fact]
        public void GrantAccess_EnviaElDiccionarioDelConstructor()
        {
            var grant = new GrantAccess(new Dictionary<string, string> { { "grant_type", "client_credentials" } }) { UserName = "ana" };

            // Only the constructor dictionary is sent; setting UserName adds no pair.
            Assert.Equal(new[] { new KeyValuePair<string, string>("grant_type", "client_credentials") }, grant.ToKeyValuePair());
        }

        [Fact]
        public void AtributosYReflexion()
        {
            var info = typeof(Registro).GetValoresCustumAttributosInfo(typeof(DescTituloMapExcel));
            Assert.Equal("NOMBRE", info.Single(x => x.Key.Name == "Nombre").Value);
            // A property without the attribute maps to its own name, so Valor gives "Valor".
            Assert.Equal("Valor", info.Single(x => x.Key.Name == "Valor").Value);
            Assert.Contains(new KeyValuePair<string, string>("Nombre", "NOMBRE"), AttributeExtencion.GetValoresParametro<Registro, DescTituloMapExcel>());

            Assert.Equal(typeof(int), typeof(int?).RecuperarTipoGenerico());
            Assert.True(typeof(decimal).IsTipoNumerico());
            Assert.False(typeof(string).IsTipoNumerico());
            // The base type is matched by name, and string derives from Object.
            Assert.True(typeof(Registro).GetProperty("Nombre").PropertyType.IsBaseType("Object"));
            Assert.True(GRUPO_ENDOSO.EXPEDICION.aplicaPvCero());
            Assert.NotNull(GRUPO_ENDOSO.EXPEDICION.GetAttribute<ExpedicionPoliza>());
            var r = new Registro();
            // The name is read from the expression, so renaming the property keeps this string in
            // step.
            Assert.Equal("Cantidad", r.GetName(x => x.Cantidad));
        }

        [Fact]
        public void CargarEnObjeto_LlenaPropiedadesSinImportarMayusculas()
        {
            var coleccion = new NameValueCollection { { "NOMBRE", "Ana" }, { "cantidad", "4" }, { "valor", "no-numero" } };

            // Keys match properties regardless of case; "no-numero" cannot convert, so Valor keeps
            // its default 0 instead of throwing.
            var r = coleccion.CargarEnObjeto<Registro>();

            Assert.Equal("Ana", r.Nombre);
            Assert.Equal(4, r.Cantidad);
            Assert.Equal(0m, r.Valor);
        }

        [Fact]
        public void SingletonProvider_DevuelveSiempreLaMismaInstancia()
        {
            Assert.Same(SingletonProvider<Registro>.Instance, SingletonProvider<Registro>.Instance);
        }
    }
}
