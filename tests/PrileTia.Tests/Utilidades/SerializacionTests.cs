/*
 * Checks JSON round trips and cloning, proxy-aware JSON settings, XML round trips and object
 * comparison that skips members marked Ignorar. EntidadProxy acts as a proxy subclass of Entidad
 * whose extra Inicializador comes from IProxyPrueba.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PrileTia.Utilidades.Generales;
using PrileTia.Utilidades.Generales.Atributos;
using PrileTia.Utilidades.Generales.Extenciones;
using Xunit;

namespace PrileTia.Tests.Utilidades
{
    public interface IProxyPrueba
    {
        string Inicializador { get; }
    }

    public class Entidad
    {
        public string Nombre { get; set; }
        public List<int> Valores { get; set; }
        [Ignorar]
        public string Nota { get; set; }
    }

    public class EntidadProxy : Entidad, IProxyPrueba
    {
        public string Inicializador { get { return "proxy"; } }
    }

    public class SerializacionTests
    {
        [Fact]
        public void Json_SerializaDeserializaYClona()
        {
            var original = new Entidad { Nombre = "a", Valores = new List<int> { 1, 2 } };
            var leido = JsonExtencion.DesearizarObjeto<Entidad>(original.SerializarObjeto());
            var clon = original.Clonar();
            // The original list keeps 2 items after the clone's list grows, so Clonar does not
            // share the list.
            clon.Valores.Add(3);

            Assert.Equal("a", leido.Nombre);
            Assert.Equal(new[] { 1, 2 }, leido.Valores);
            Assert.Equal(2, original.Valores.Count);
        }

        [Fact]
        public void Json_SettingsEscribeElProxyComoSuEntidad()
        {
            // The output holds only Nombre: neither Inicializador from the interface nor the unset
            // Valores and Nota appear.
            string texto = JsonConvert.SerializeObject(new EntidadProxy { Nombre = "n" }, JsonExtencion.Settings<IProxyPrueba>());

            Assert.Equal("{\"Nombre\":\"n\"}", texto);
        }

        [Fact]
        public void Xml_SerializaYDeserializa()
        {
            string xml = Comunes.SerializarXml(new Entidad { Nombre = "x", Valores = new List<int> { 7 } });
            var leido = Comunes.DeseralizarXml<Entidad>(xml);

            Assert.Equal("x", leido.Nombre);
            // The list survives the XML round trip with its single element 7.
            Assert.Equal(7, leido.Valores[0]);
        }

        [Fact]
        public void CompararObjetos_IgnoraLosCamposConAtributo()
        {
            // Only Nota differs, and it is marked Ignorar, so the objects count as equal.
            Assert.True(Comunes.CompararObjetos(new Entidad { Nombre = "a", Nota = "1" }, new Entidad { Nombre = "a", Nota = "2" }));
            Assert.False(Comunes.CompararObjetos(new Entidad { Nombre = "a" }, new Entidad { Nombre = "b" }));
        }
    }
}
