using System;

namespace PrileTia.Utilidades.Generales.Enumeraciones
{
    /// <summary>
    /// Enum ALGORITMOENCRIPCION
    /// </summary>
    public enum ALGORITMOENCRIPCION
    {
        /// <summary>
        /// The des
        /// </summary>
        Des,
        /// <summary>
        /// The rc2
        /// </summary>
        Rc2,
        /// <summary>
        /// The rijndael
        /// </summary>
        Rijndael,
        /// <summary>
        /// The triple des
        /// </summary>
        TripleDes
    }

    /// <summary>
    /// Enum CALIDAD_CONTRAGARANTIA
    /// </summary>
    public enum CALIDAD_CONTRAGARANTIA
    {
        /// <summary>
        /// The codeudor
        /// </summary>
        CODEUDOR,
        /// <summary>
        /// The individual
        /// </summary>
        INDIVIDUAL
    }

    /// <summary>
    /// Enum CODIGOS_ESTIMACION
    /// </summary>
    public enum CODIGOS_ESTIMACION
    {
        /// <summary>
        /// The indemnizacion
        /// </summary>
        INDEMNIZACION = 1,
        /// <summary>
        /// The gastos de indemnizacion
        /// </summary>
        GASTOS_DE_INDEMNIZACION = 2,
        /// <summary>
        /// The honorarios
        /// </summary>
        HONORARIOS = 3,
        /// <summary>
        /// The recobro
        /// </summary>
        RECOBRO = 6,
        /// <summary>
        /// The gastos de recobro
        /// </summary>
        GASTOS_DE_RECOBRO = 7,
    }

    /// <summary>
    /// Enum CODIGOS_RAMO
    /// </summary>
    public enum CODIGOS_RAMO
    {
        /// <summary>
        /// The cumplimiento
        /// </summary>
        CUMPLIMIENTO = 10,
        /// <summary>
        /// The rc
        /// </summary>
        RC = 24,
        /// <summary>
        /// The soat
        /// </summary>
        SOAT = 5,
        /// <summary>
        /// The judiciales
        /// </summary>
        JUDICIALES = 37,
        /// <summary>
        /// The autos
        /// </summary>
        AUTOS = 3,
        /// <summary>
        /// The aviacion
        /// </summary>
        AVIACION = 4,
        /// <summary>
        /// The seguro vida grupo e d
        /// </summary>
        SEGURO_VIDA_GRUPO_ED = 15,
        /// <summary>
        /// The corriente debil
        /// </summary>
        CORRIENTE_DEBIL = 20,
        /// <summary>
        /// The giro protegido
        /// </summary>
        GIRO_PROTEGIDO = 23,
        /// <summary>
        /// The credito comercial
        /// </summary>
        CREDITO_COMERCIAL = 43,
        /// <summary>
        /// The credito a la exporta
        /// </summary>
        CREDITO_A_LA_EXPORTA = 44,
        /// <summary>
        /// The montaje y rotura
        /// </summary>
        MONTAJE_Y_ROTURA = 45,
        /// <summary>
        /// The creditos comer emisores
        /// </summary>
        CREDCOMERCIALEMISORE = 46,
        /// <summary>
        /// The arrendamiento
        /// </summary>
        ARRENDAMIENTO = 60,
        /// <summary>
        /// The rc automoviles
        /// </summary>
        RC_AUTOS = 64,
        /// <summary>
        /// The grupo vida
        /// </summary>
        GRUPO_VIDA = 70,
        /// <summary>
        /// The colectivo de vida
        /// </summary>
        COLECTIVO_DE_VIDA = 73,
        /// <summary>
        /// The rc general
        /// </summary>
        RC_GENERAL = 74,
        /// <summary>
        /// The acc personales
        /// </summary>
        ACC_PERSONALES = 75,
        /// <summary>
        /// The todo riesgo contrat
        /// </summary>
        TODO_RIESGO_CONTRAT = 90
    }

    /// <summary>
    /// Values start at 1 and run without gaps to 15.
    /// </summary>
    public enum CODIGO_ERROR_CREACION
    {
        CAMPOREQUERIDO = 1,
        SUCREQUERIDA = 2,
        SUCNOEXISTE = 3,
        RAMOREQUERIDO = 4,
        RAMONOEXISTE = 5,
        CAUSASTROREQUERIDA = 6,
        CAUSASTRONOEXISTE = 7,
        FECAVIREQUERIDA = 8,
        FECOCURRENCIAREQUERIDA = 9,
        FECAVISOMENOR = 10,
        POLREQUERIDA = 11,
        POLIZANOEXISTE = 12,
        POLIZASINFACTURACION = 13,
        NOMREPORTAREQUERIDO = 14,
        DETSTROREQUERIDO = 15
    }

    /// <summary>
    /// Enum ESTADOS_POLIZA
    /// </summary>
    public enum ESTADOS_POLIZA
    {
        /// <summary>
        /// The entrega documentos
        /// </summary>
        ENTREGA_DOCUMENTOS = 5
    }

    /// <summary>
    /// Enum ESTADO_COBERTURA
    /// </summary>
    public enum ESTADO_COBERTURA
    {
        /// <summary>
        /// The incluido
        /// </summary>
        [Atributos.DescEstadoCobertura("I")]
        INCLUIDO = 1,
        /// <summary>
        /// The eliminado
        /// </summary>
        [Atributos.DescEstadoCobertura("E")]
        ELIMINADO = 2,
        /// <summary>
        /// The modificado
        /// </summary>
        [Atributos.DescEstadoCobertura("M")]
        MODIFICADO = 3
    }

    /// <summary>
    /// Enum ESTADO_CUOTA
    /// </summary>
    public enum ESTADO_CUOTA
    {
        /// <summary>
        /// The pendiente
        /// </summary>
        PENDIENTE = 1,
        /// <summary>
        /// The recaudada
        /// </summary>
        RECAUDADA = 2,
        /// <summary>
        /// The recaudo parcial
        /// </summary>
        RECAUDO_PARCIAL = 3
    }

    /// <summary>
    /// Enum ESTADO_REGISTRO
    /// </summary>
    public enum ESTADO_REGISTRO
    {
        /// <summary>
        /// The ok
        /// </summary>
        OK = 1,
        /// <summary>
        /// The error
        /// </summary>
        ERROR = 2,
        /// <summary>
        /// The warning
        /// </summary>
        WARNING = 3,
        /// <summary>
        /// The procesando sise
        /// </summary>
        PROCESANDO_SISE = 4,
        /// <summary>
        /// The procesado sise
        /// </summary>
        PROCESADO_SISE = 5,
        /// <summary>
        /// The error procesado sise
        /// </summary>
        ERROR_PROCESADO_SISE = 6,
        /// <summary>
        /// The prevalidar
        /// </summary>
        PREVALIDAR = 7,
        /// <summary>
        /// The finalizad o_ ok
        /// </summary>
        FINALIZADO_OK = 8
    }

    /// <summary>
    /// Enum ESTADO_TAREAS
    /// </summary>
    public enum ESTADO_TAREAS
    {
        /// <summary>
        /// The deshabilitada
        /// </summary>
        DESHABILITADA = -1,
        /// <summary>
        /// The disponible
        /// </summary>
        DISPONIBLE = 0,
        /// <summary>
        /// The en ejecucion
        /// </summary>
        EN_EJECUCION = 1,
        /// <summary>
        /// The en cola
        /// </summary>
        EN_COLA = 2,
        /// <summary>
        /// The finalizada
        /// </summary>
        FINALIZADA = 3,
        /// <summary>
        /// The finalizada con error
        /// </summary>
        FINALIZADA_CON_ERROR = 4,
        /// <summary>
        /// The excepcion error
        /// </summary>
        EXCEPCION_ERROR = 5
    }

    /// <summary>
    /// Enum ESTADO_TEMPORIZADOR
    /// </summary>
    public enum ESTADO_TEMPORIZADOR
    {
        /// <summary>
        /// The en ejecucion
        /// </summary>
        EN_EJECUCION,
        /// <summary>
        /// The cancelado
        /// </summary>
        CANCELADO,
        /// <summary>
        /// The disponible
        /// </summary>
        DISPONIBLE
    }

    /// <summary>
    /// Enum GRUPO_ENDOSO
    /// </summary>
    public enum GRUPO_ENDOSO
    {
        /// <summary>
        /// The expedicion
        /// </summary>
        [Atributos.ExpedicionPoliza()]
        [Atributos.ImpresionPoliza()]
        [Atributos.ResetSumaAseguradaAcumulada()]
        [Atributos.AplicaPvCero(snSetPvCero = true)]
        EXPEDICION = 1,
        /// <summary>
        /// The modificacion
        /// </summary>
        MODIFICACION = 2,
        /// <summary>
        /// The cancelacion
        /// </summary>
        [Atributos.ResetSumaAseguradaAcumulada()]
        [Atributos.CancelacionPoliza()]
        [Atributos.ImpresionPoliza()]
        CANCELACION = 3,
        /// <summary>
        /// The renovacion
        /// </summary>
        [Atributos.ResetSumaAseguradaAcumulada()]
        [Atributos.AplicaPvCero(snSetPvCero = true)]
        [Atributos.RenovacionPoliza()]
        RENOVACION = 4,
        /// <summary>
        /// The modificacion sin cobro prima
        /// </summary>
        [Atributos.ImpresionPoliza()]
        MODIFICACION_SIN_COBRO_PRIMA = 5,
        /// <summary>
        /// The anulacion poliza
        /// </summary>
        [Atributos.ResetSumaAseguradaAcumulada()]
        [Atributos.CancelacionPoliza()]
        [Atributos.ImpresionPoliza()]
        ANULACION_POLIZA = 7,
        /// <summary>
        /// The prorroga
        /// </summary>
        [Atributos.ResetSumaAseguradaAcumulada()]
        PRORROGA = 11,
        /// <summary>
        /// The facturacion
        /// </summary>
        FACTURACION = 13,
        /// <summary>
        /// The rehabilitacion
        /// </summary>
        [Atributos.ImpresionPoliza()]
        [Atributos.ResetSumaAseguradaAcumulada()]
        [Atributos.RehabilitacioncionPoliza()]
        REHABILITACION = 56,
        /// <summary>
        /// The rehabilitacion vida
        /// </summary>
        [Atributos.ImpresionPoliza()]
        [Atributos.ResetSumaAseguradaAcumulada()]
        [Atributos.RehabilitacioncionPoliza()]
        REHABILITACION_VIDA = 10,
        /// <summary>
        /// The anulacion anexo
        /// </summary>
        [Atributos.ResetSumaAseguradaAcumulada()]
        [Atributos.AnulaAnexo()]
        ANULACION_ANEXO = 63,
        /// <summary>
        /// The traslado de vigencia
        /// </summary>
        [Atributos.ResetSumaAseguradaAcumulada()]
        [Atributos.AplicaPvCero(snSetPvCero = true)]
        TRASLADO_DE_VIGENCIA = 66,
        /// <summary>
        /// The nota debito
        /// </summary>
        NOTA_DEBITO = 70,
        /// <summary>
        /// The nota credito
        /// </summary>
        NOTA_CREDITO = 40,
    }

    /// <summary>
    /// Enum INFO_SYNC_CRM
    /// </summary>
    public enum INFO_SYNC_CRM
    {
        /// <summary>
        /// The intermediarios
        /// </summary>
        intermediarios = 1,
        /// <summary>
        /// The asegurados_juridicos
        /// </summary>
        asegurados_juridicos = 2,
        /// <summary>
        /// The asegurados_polizas
        /// </summary>
        asegurados_polizas = 3
    }

    /// <summary>
    /// Enum SEVERIDAD_ERROR
    /// </summary>
    public enum SEVERIDAD_ERROR
    {
        /// <summary>
        /// The error
        /// </summary>
        ERROR = 0,
        /// <summary>
        /// The warning
        /// </summary>
        WARNING,
        /// <summary>
        /// The ok
        /// </summary>
        OK
    }

    /// <summary>
    /// Enum TIPOCONSULTA
    /// </summary>
    public enum TIPOCONSULTA
    {
        /// <summary>
        /// The placa
        /// </summary>
        PLACA = 0,
        /// <summary>
        /// The fragmento
        /// </summary>
        FRAGMENTO = 1,
        /// <summary>
        /// The vin
        /// </summary>
        VIN
    }

    /// <summary>
    /// Enum TIPOSISTEMAS
    /// </summary>
    public enum TIPOSISTEMAS
    {
        /// <summary>
        /// The soat
        /// </summary>
        Soat,
        /// <summary>
        /// The cumplimiento
        /// </summary>
        Cumplimiento,
        /// <summary>
        /// The judicial
        /// </summary>
        Judicial,
        /// <summary>
        /// The poliza
        /// </summary>
        Poliza,
        /// <summary>
        /// The wssoat
        /// </summary>
        Wssoat,
        /// <summary>
        /// The wssoatyap
        /// </summary>
        Wssoatyap
    }

    /// <summary>
    /// Enum TIPOSMENSAJELOG
    /// </summary>
    public enum TIPOSMENSAJELOG
    {
        /// <summary>
        /// The ninguno
        /// </summary>
        Ninguno,
        /// <summary>
        /// The informacion
        /// </summary>
        Informacion,
        /// <summary>
        /// The advertencia
        /// </summary>
        Advertencia,
        /// <summary>
        /// The error
        /// </summary>
        Error
    }

    /// <summary>
    /// Enum TIPOS_VIGENCIA
    /// </summary>
    public enum TIPOS_VIGENCIA
    {
        /// <summary>
        /// The diaria
        /// </summary>
        Diaria,
        /// <summary>
        /// The mensual
        /// </summary>
        Mensual,
        /// <summary>
        /// The anual
        /// </summary>
        Anual
    }

    /// <summary>
    /// Enum TIPOVEHICULO
    /// </summary>
    public enum TIPOVEHICULO
    {
        /// <summary>
        /// The moto
        /// </summary>
        MOTO,
        /// <summary>
        /// The vehiculo
        /// </summary>
        VEHICULO
    }

    /// <summary>
    /// Enum TIPO_BUSQUEDA_PERSONAS
    /// </summary>
    public enum TIPO_BUSQUEDA_PERSONAS
    {
        /// <summary>
        /// The codigo
        /// </summary>
        CODIGO = 1,
        /// <summary>
        /// The documento
        /// </summary>
        DOCUMENTO = 2
    }

    /// <summary>
    /// Enum TIPO_DOC
    /// </summary>
    public enum TIPO_DOC
    {
        /// <summary>
        /// The nit
        /// </summary>
        NIT = 3,
        /// <summary>
        /// The cc
        /// </summary>
        CC = 1
    }

    /// <summary>
    /// Enum TIPO_MOTOR_SQL
    /// </summary>
    public enum TIPO_MOTOR_SQL
    {
        /// <summary>
        /// The sybase
        /// </summary>
        SYBASE,
        /// <summary>
        /// The SQL_ SERVER
        /// </summary>
        SQL_SERVER,
        /// <summary>
        /// The none
        /// </summary>
        NONE
    }

    /// <summary>
    /// Enum TIPO_MOV_STRO
    /// </summary>
    public enum TIPO_MOV_STRO
    {
        /// <summary>
        /// The creacio n_ stro
        /// </summary>
        CREACION_STRO = 1,
        /// <summary>
        /// The apertura_ stro
        /// </summary>
        APERTURA_STRO = 2,
        /// <summary>
        /// The liquidacio n_ stro
        /// </summary>
        LIQUIDACION_STRO = 3,
        /// <summary>
        /// The objecio n_ stro
        /// </summary>
        OBJECION_STRO = 4
    }

    /// <summary>
    /// Enum TIPO_NOVEDAD
    /// </summary>
    public enum TIPO_NOVEDAD
    {
        /// <summary>
        /// The expedicion
        /// </summary>
        EXPEDICION = 1,
        /// <summary>
        /// The cancelacion
        /// </summary>
        CANCELACION = 3
    }

    /// <summary>
    /// Enum TIPO_RAMO
    /// </summary>
    public enum TIPO_RAMO
    {
        /// <summary>
        /// The generales
        /// </summary>
        GENERALES = 1,
        /// <summary>
        /// The autos
        /// </summary>
        AUTOS = 2,
        /// <summary>
        /// The vida grupo acc personales
        /// </summary>
        VIDA_GRUPO_ACC_PERSONALES = 3,
        /// <summary>
        /// The accidentes
        /// </summary>
        ACCIDENTES = 4,
        /// <summary>
        /// The transportes
        /// </summary>
        TRANSPORTES = 5,
        /// <summary>
        /// The caucio n_ judicial
        /// </summary>
        CAUCION_JUDICIAL = 6,
        /// <summary>
        /// The aeronavegacion
        /// </summary>
        AERONAVEGACION = 7,
        /// <summary>
        /// The terremoto
        /// </summary>
        TERREMOTO = 8,
        /// <summary>
        /// The vida individual
        /// </summary>
        VIDA_INDIVIDUAL = 9,
        /// <summary>
        /// The salud
        /// </summary>
        SALUD = 10,
        /// <summary>
        /// The soat
        /// </summary>
        SOAT = 11,
        /// <summary>
        /// The modular
        /// </summary>
        MODULAR = 12,
        /// <summary>
        /// The arp
        /// </summary>
        ARP = 13,
        /// <summary>
        /// The fianzas credito
        /// </summary>
        FIANZAS_CREDITO = 14,
        /// <summary>
        /// The manejo
        /// </summary>
        MANEJO = 15,
        /// <summary>
        /// The responsabilidad civil
        /// </summary>
        RESPONSABILIDAD_CIVIL = 16,
        /// <summary>
        /// The modular vida
        /// </summary>
        MODULAR_VIDA = 17,
        /// <summary>
        /// The rentas vitalicias
        /// </summary>
        RENTAS_VITALICIAS = 18,
        /// <summary>
        /// The seguro educativo
        /// </summary>
        SEGURO_EDUCATIVO = 19,
        /// <summary>
        /// The reservado
        /// </summary>
        RESERVADO = 20,
        /// <summary>
        /// The seguro educativo universitario
        /// </summary>
        SEGURO_EDUCATIVO_UNIVERSITARIO = 21,
        /// <summary>
        /// The exequias
        /// </summary>
        EXEQUIAS = 22,
        /// <summary>
        /// The seguro credito
        /// </summary>
        SEGURO_CREDITO = 23
    }

    /// <summary>
    /// Enum TIPO_TELEFONOS
    /// </summary>
    public enum TIPO_TELEFONOS
    {
        /// <summary>
        /// The celular
        /// </summary>
        CELULAR = 8,
        /// <summary>
        /// The email
        /// </summary>
        EMAIL = 10,
        /// <summary>
        /// The domicilio
        /// </summary>
        DOMICILIO = 1
    }

    /// <summary>
    /// Enum TMODULO
    /// </summary>
    public enum TMODULO
    {
        /// <summary>
        /// The emision
        /// </summary>
        EMISION = 3
    }

}
