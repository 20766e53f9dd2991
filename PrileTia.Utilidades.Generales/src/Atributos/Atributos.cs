/*
 * Attribute classes that attach values to the code elements carrying them, so that code using
 * reflection can find them by type, for instance with GetCustumIndexAttr, and read those values.
 * Most carry a single bool incluir flag. The others hold a constructor string valor, a display
 * flag, a column title, or a validation value with a default message. None declares
 * AttributeUsage, so each takes System.Attribute's default: any target, once per element, and
 * inherited.
 */
using System;

namespace PrileTia.Utilidades.Generales.Atributos
{
    /// <summary>
    /// Like every incluir attribute below, the flag is false when the attribute is applied bare.
    /// [AttrMapperOrdenesPago(incluir = true)] is needed to set it, since there is no constructor
    /// parameter.
    /// </summary>
    public class AttrMapperOrdenesPago : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperMasegPminGastosEmi : System.Attribute
    {
        public bool incluir { get; set; }
    }
    
    public class AttrMapperSinistros : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperTcontrolTiempos : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperPVs : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperDWH : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperParametricas : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperListasRestrictivas : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperPersonas : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperColectivas : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperMpersonaConducto : System.Attribute
    {
        public bool incluir { get; set; }
    }
    
    public class AttrMapperCorrienteDebil : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AttrMapperAdminServer : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class RehabilitacioncionPoliza : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class attrMapperPvTexto : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class attrMapperPvTextoWkf : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class AnulaAnexo : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class CancelacionPoliza : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class RenovacionPoliza : System.Attribute
    {
        public bool incluir { get; set; }
    }
    
    public class ExpedicionPoliza : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class ImpresionPoliza : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class ResetSumaAseguradaAcumulada : System.Attribute
    {
        public bool incluir { get; set; }
    }

    public class attrInterfazExcel : System.Attribute
    {
        public bool incluir { get; set; }
    }

    /// <summary>
    /// snSetPvCero is likewise false unless given as a named argument, so [AplicaPvCero] alone
    /// carries false.
    /// </summary>
    public class AplicaPvCero : System.Attribute
    {
        public bool snSetPvCero { get; set; }
    }

    /// <summary>
    /// valor defaults to false, so [AttrIgnoreCampo] without valor = true holds false.
    /// </summary>
    public class AttrIgnoreCampo : System.Attribute
    {
        public bool valor { get; set; }
    }

    #region atributos

    /// <summary>
    /// The constructor argument replaces the string.Empty initializer, so a null argument leaves
    /// valor null. The next two classes follow the same pattern.
    /// </summary>
    public class DescEstadoCobertura : System.Attribute
    {
        private string _valor = string.Empty;
        public DescEstadoCobertura(string valor)
        { _valor = valor; }
        public string valor
        {
            get { return _valor; }
            set { _valor = value; }
        }
    }

    public class DescTituloMapExcel : System.Attribute
    {
        private string _valor = string.Empty;
        public DescTituloMapExcel(string valor)
        { _valor = valor; }
        public string valor
        {
            get { return _valor; }
            set { _valor = value; }
        }
    }

    public class AttrMapSelectArchivoEmisionConsultaWS : System.Attribute
    {
        private string _valor = string.Empty;
        public AttrMapSelectArchivoEmisionConsultaWS(string valor)
        { _valor = valor; }
        public string valor
        {
            get { return _valor; }
            set { _valor = value; }
        }
    }

    /// <summary>
    /// The constructor sets mostrar to true, so the bare attribute means show. [Mostrar(mostrar =
    /// false)] turns it off, because named arguments are applied after the constructor runs.
    /// </summary>
    public class Mostrar : System.Attribute
    {
        public bool mostrar { get; set; }

        public Mostrar()
        {
            mostrar = true;
        }
    }

    public class TituloColumna : System.Attribute
    {
        public string titulo { get; set; }
    }

    /// <summary>
    /// The limit comes from the constructor, e.g. [AttrLongitudMax(50)] gives valor 50. mensaje
    /// starts with a fixed text that a named argument can replace.
    /// </summary>
    public class AttrLongitudMax : System.Attribute
    {
        public AttrLongitudMax(int val)
        {
            valor = val;
            mensaje = "Longuitud de campo no es valida";
        }
        public int valor { get; set; }
        public string mensaje { get; set; }
    }

    /// <summary>
    /// valor starts true and mensaje with a default text; named arguments can override both.
    /// </summary>
    public class AttrRequerido : System.Attribute
    {
        public AttrRequerido()
        {
            valor = true;
            mensaje = "Campo requerido";
        }
        public bool valor { get; set; }
        public string mensaje { get; set; }
    }

    /// <summary>
    /// It has the same defaults as AttrRequerido but does not derive from it, so a lookup by
    /// AttrRequerido does not return it.
    /// </summary>
    public class AttrRequeridoIShop : System.Attribute
    {
        public AttrRequeridoIShop()
        {
            valor = true;
            mensaje = "Campo requerido";
        }
        public bool valor { get; set; }
        public string mensaje { get; set; }
    }

    /// <summary>
    /// These four add only a distinct type. GetCustomAttributes(typeof(AttrRequerido)) also returns
    /// them, because it matches derived types, while GetCustumIndexAttr compares exact types and
    /// finds only the one requested.
    /// </summary>
    public class AttrRequeridoStroCreacion : AttrRequerido { }
    public class AttrRequeridoStroApertura : AttrRequerido { }
    public class AttrRequeridoStroLiquidacion : AttrRequerido { }
    public class AttrRequeridoStroObjetado : AttrRequerido { }

    public class AttrMappingColumna : System.Attribute
    {
        public string valor { get; set; }
    }

    #endregion atributos
}
