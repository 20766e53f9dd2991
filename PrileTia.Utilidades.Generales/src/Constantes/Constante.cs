/*
 * Holds shared literals for the library: configuration key texts, message templates, origin names
 * for log entries, default codes and identifiers, and one method that builds a customised culture.
 * Members marked const are copied into every assembly that uses them at compile time, so a change
 * to one takes effect there only after those callers are rebuilt. Members declared static without
 * readonly are read at run time, and any code can reassign them, which changes the value for every
 * reader in the process. CultureInfoGeneral is the only member that runs code.
 */
using System;
using System.Globalization;

namespace PrileTia.Utilidades.Generales.Constantes
{
    public static class Constante
    {
        #region Config Key
        /// <summary>
        /// Each key text spells the same words as its constant name, so code and configuration
        /// files can be searched with one string. Renaming the constant leaves the text unchanged,
        /// and so also the configuration key that must exist.
        /// </summary>
        public const string CONST_PARAMETROS_RUNT = "PARAMETROS_CONSULTA_RUNT";
        /// <summary>
        /// This name and its value share the same spelling; use the text exactly as written
        /// wherever the key is declared.
        /// </summary>
        public const string CREDENCALES_NETWORK_RUNT = "CREDENCALES_NETWORK_RUNT";
        
        /// <summary>
        /// These are plain literals; nothing in this class reads configuration, so their meaning
        /// comes only from the code that looks them up.
        /// </summary>
        public const string FIRMA_DIGITAL_RUNT = "FIRMA_DIGITAL_RUNT";
        public const string FIRMA_SIMETRICA_RUNT = "FIRMA_SIMETRICA_RUNT";
        public const string MARCAS_HOMOLOGACION_RUNT = "MARCAS_HOMOLOGACION_RUNT";
        public const string LINEAS_HOMOLOGACION_RUNT = "LINEAS_HOMOLOGACION_RUNT";
        public const string CLASES_HOMOLOGACION_RUNT = "CLASES_HOMOLOGACION_RUNT";
        public const string SERVICIOS_HOMOLOGACION_RUNT = "SERVICIOS_HOMOLOGACION_RUNT";

        #endregion Config Key

        #region Mensajes Respuesta Archivo Plano

        /// <summary>
        /// string.Format fills {0}; for example, string.Format(ErrorDirectorioNoExiste, "Salida")
        /// yields "El directorio Salida no existe.". Calling string.Format with no argument for {0}
        /// throws FormatException.
        /// </summary>
        public const string ErrorCreacionDirectorio = "El archivo {0} no existe.";
        public const string ErrorCreandoArchivo = "Error creando archivo";
        public const string ErrorDirectorioNoExiste = "El directorio {0} no existe.";
        /// <summary>
        /// These two texts have no placeholders and can be returned as they are, one for success
        /// and one for failure of a flat-file generation.
        /// </summary>
        public const string MensajeArchivoPlanoBetaGenerado = "El archivo plano se ha generado correctamente.";
        public const string MensajeErrorArchivoPlanoBetaGenerado = "Ha ocurrido un error generando el archivo plano.";
        #endregion Mensajes Respuesta Archivo Plano

        #region Componente Log de Evento

        public const string InfoLogEventos = "PrileTia Net";
        public const string InfoLogServicioCreado = "El log de eventos de la libreria ha sido creado correctamente.";
        /// <summary>
        /// Template with three slots: string.Format(ErrorMensajeLog, "Origen", "Fallo", "Detalle")
        /// gives "Origen: Fallo. Detalle.". Passing fewer than three arguments makes string.Format
        /// throw FormatException.
        /// </summary>
        public const string ErrorMensajeLog = "{0}: {1}. {2}.";

        #endregion Componente Log de Evento

        #region Nombre Capa - Método - Componente Log de Evento
        /// <summary>
        /// Each value from here on is a dotted layer, class and method path typed by hand, not
        /// produced from the real types. Renaming a class or method leaves its text unchanged until
        /// it is edited here as well.
        /// </summary>
        public const string ServicioProxyServiciosNegocio = "PrileTia.Soat.Runt.ServicioProxy.ServiciosNegocio";
        public const string AccesoDatosBaseDatosEjecutarConsulta = "AccesoDatos.BaseDatos.EjecutarConsulta";
        public const string AccesoDatosBaseDatosEjecutarConsultaReader = "AccesoDatos.BaseDatos.EjecutarConsultaReader";
        public const string AccesoDatosBaseDatosEjecutarProcedimientoAlmacenado = "AccesoDatos.BaseDatos.EjecutarProcedimientoAlmacenador";
        public const string AccesoDatosBaseDatosEjecutarProcedimientoAlmacenadoReader = "AccesoDatos.BaseDatos.EjecutarProcedimientoAlmacenadoReader";
        public const string AccesoDatosBaseDatosEjecutarProcedimientoAlmacenadoDataTable = "AccesoDatos.BaseDatos.EjecutarProcedimientoAlmacenadoDataTable";
        public const string AccesoDatosBaseDatosEjecutarProcedimientoAlmacenadoDataSet = "AccesoDatos.BaseDatos.EjecutarProcedimientoAlmacenadoDataSet";
        public const string AccesoDatosBaseDatosEjecutarProcedimientoAlmacenadoEscalar = "AccesoDatos.BaseDatos.EjecutarProcedimientoAlmacenadoEscalar";
        public const string AccesoDatosBaseDatosEjecutarFuncionEscalar = "AccesoDatos.BaseDatos.EjecutarFuncionEscalar";
        public const string AccesoDatosBaseDatosEjecutarProcedimientoAlmacenadoXml = "AccesoDatos.BaseDatos.EjecutarProcedimientoAlmacenadoXml";
        /// <summary>
        /// The BaseDatosSISE entries write the class segment with upper-case letters, so text
        /// matching on these origins must respect case.
        /// </summary>
        public const string AccesoDatosBaseDatosSiseValidar = "AccesoDatos.BaseDatosSISE.Validar";
        public const string AccesoDatosBaseDatosSiseValidarEscalar = "AccesoDatos.BaseDatosSISE.ValidarEscalar";
        public const string AccesoDatosBaseDatosSiseValidarNonQuery = "AccesoDatos.BaseDatosSISE.ValidarNonQuery";
        public const string AccesoDatosBaseDatosSiseEjecutaSqlSoat = "AccesoDatos.BaseDatosSISE.EjecutaSqlSOAT";
        /// <summary>
        /// The BaseDatosSql group reuses BaseDatos method names, so only the class segment
        /// separates, for example, AccesoDatos.BaseDatos.EjecutarFuncionEscalar from
        /// AccesoDatos.BaseDatosSql.EjecutarFuncionEscalar.
        /// </summary>
        public const string AccesoDatosBaseDatosSqlEjecutarProcedimientoAlmacenado = "AccesoDatos.BaseDatosSql.EjecutarProcedimientoAlmacenado";
        public const string AccesoDatosBaseDatosSqlEjecutarProcedimientoAlmacenadoReader = "AccesoDatos.BaseDatosSql.EjecutarProcedimientoAlmacenadoReader";
        public const string AccesoDatosBaseDatosSqlEjecutarProcedimientoAlmacenadoEscalar = "AccesoDatos.BaseDatosSql.EjecutarProcedimientoAlmacenadoEscalar";
        public const string AccesoDatosBaseDatosSqlEjecutarProcedimientoAlmacenadoXml = "AccesoDatos.BaseDatosSql.EjecutarProcedimientoAlmacenadoXml";
        public const string AccesoDatosBaseDatosSqlEjecutarFuncionEscalar = "AccesoDatos.BaseDatosSql.EjecutarFuncionEscalar";
        public const string AccesoDatosBaseDatosSqlEjecutarFuncionInsercionMasiva = "AccesoDatos.BaseDatosSql.EjecutarFuncionInsercionMasiva";
        /// <summary>
        /// Origins for file-writing helpers follow the same shape with the prefix Archivos, then
        /// the writer class and method, e.g. Archivos.EscribirExcelEPPlus.GuardarComo.
        /// </summary>
        public const string OrigenArchivosEscribirExcelEpPlusCrearDocumentoExcel = "Archivos.EscribirExcelEPPlus.CrearDocumentoExcel";
        public const string OrigenArchivosEscribirExcelEpPlusBuscarMarca = "Archivos.EscribirExcelEPPlus.BuscarMarca";
        public const string OrigenArchivosEscribirExcelEpPlusEscribirLibro = "Archivos.EscribirExcelEPPlus.EscribirLibro";
        public const string OrigenArchivosEscribirExcelEpPlusGuardarArchivo = "Archivos.EscribirExcelEPPlus.GuardarArchivo";
        public const string OrigenArchivosEscribirExcelEpPlusGuardarComo = "Archivos.EscribirExcelEPPlus.GuardarComo";
        public const string OrigenArchivosEscribirExcelInteropCrearArchivoPlano = "Archivos.EscribirExcelInterop.CrearArchivoPlano";
        public const string OrigenArchivosEscribirExcelInteropCrearDocumentoExcel = "Archivos.EscribirExcelInterop.CrearDocumentoExcel";
        public const string OrigenArchivosEscribirPdfiTextSharpCrearArchivoPdf = "Archivos.EscribirPDFiTextSharp.CrearArchivoPDF";
        public const string OrigenArchivosEscribirPdfSpireDocGenerarPdf = "Archivos.EscribirPdfSpireDoc.GenerarPdf";
        public const string OrigenArchivosEscribirPdfCrystalConvertirReporteAPdf = "Archivos.EscribirPdfCrystal.ConvertirReporteAPdf";
        public const string OrigenArchivosEscribirPdfSpireDocCrearDocumentoWord = "Archivos.EscribirPdfSpireDoc.CrearDocumentoWord";
        public const string OrigenArchivosEscribirPdfSpireDocReemplazarTexto = "Archivos.EscribirPdfSpireDoc.ReemplazarTexto";
        public const string OrigenArchivosEscribirPdfSpireDocGuardarArchivo = "Archivos.EscribirPdfSpireDoc.GuardarArchivo";
        public const string OrigenArchivosManejadorArchivosCrearDirectorio = "Archivos.ManejadorArchivos.CrearDirectorio";
        public const string OrigenArchivosManejadorArchivosGenerarArchivoPlano = "Archivos.ManejadorArchivos.GenerarArchivoPlano";
        public const string OrigenCriptografiaCodificarEncriptar = "Criptografia.Codificar.Encriptar";
        public const string OrigenCriptografiaCodificarDesencriptar = "Criptografia.Codificar.Desencriptar";
        public const string OrigenCriptografiaEncripcionEncriptar = "Criptografia.Encripcion.Encriptar";
        /// <summary>
        /// Data-layer origins start with Dal followed by the class and method. If two entries
        /// shared a value, log lines from them would read the same.
        /// </summary>
        public const string OrigenDalAplicacionDalConsultarAplicacion = "Dal.AplicacionDal.ConsultarAplicacion";
        public const string OrigenDalAplicacionDalInsertarAplicacion = "Dal.AplicacionDal.InsertarAplicacion";
        public const string OrigenDalAplicacionDalInsertarProcedimientos = "Dal.AplicacionDal.InsertarProcedimientos";
        public const string OrigenDalAplicacionDalActualizarAplicacion = "Dal.AplicacionDal.ActualizarAplicacion";
        public const string OrigenDalAplicacionDalActualizarProcedimientos = "Dal.AplicacionDal.ActualizarProcedimientos";
        public const string OrigenDalAplicacionDalEliminarProcedimientos = "Dal.AplicacionDal.EliminarProcedimientos";
        public const string OrigenDalComunDalConsultarSucursales = "Dal.ComunDal.ConsultarSucursales";
        public const string OrigenDalComunDalConsultarRamo = "Dal.ComunDal.ConsultarRamo";
        public const string OrigenDalComunDalConsultarTipoDocumento = "Dal.ComunDal.ConsultarTipoDocumento";
        public const string OrigenDalComunDalConsultarCriteriosDeBusqueda = "Dal.ComunDal.ConsultarCriteriosDeBusqueda";
        public const string OrigenDalComunDalConsultarTipoDeCertificados = "Dal.ComunDal.ConsultarTipoDeCertificados";
        public const string OrigenDalComunDalConsultarPeriodos = "Dal.ComunDal.ConsultarPeriodos";
        public const string OrigenDalComunDalConsultarPaises = "Dal.ComunDal.ConsultarPaises";
        public const string OrigenDalComunDalConsultarDepartamento = "Dal.ComunDal.ConsultarDepartamento";
        public const string OrigenDalComunDalConsultarMunicipio = "Dal.ComunDal.ConsultarMunicipio";
        public const string OrigenDalComunDalConsultarClase = "Dal.ComunDal.ConsultarClase";
        public const string OrigenDalComunDalConsultarMarca = "Dal.ComunDal.ConsultarMarca";
        public const string OrigenDalComunDalConsultarLinea = "Dal.ComunDal.ConsultarLinea";
        public const string OrigenDalComunDalConsultarServicio = "Dal.ComunDal.ConsultarServicio";
        public const string OrigenDalComunDalConsultarTipoDireccion = "Dal.ComunDal.ConsultarTipoDireccion";
        public const string OrigenDalComunDalConsultarTipoTelefono = "Dal.ComunDal.ConsultarTipoTelefono";
        public const string OrigenDalComunDalConsultarFranquicias = "Dal.ComunDal.ConsultarFranquicias";
        public const string OrigenDalComunDalConsultarBancos = "Dal.ComunDal.ConsultarBancos";
        public const string OrigenDalComunDalTransformarTablaEntidadCombo = "Dal.ComunDal.TransformarTablaEntidadCombo";
        public const string OrigenDalRceAutosDalTransformarTablaListaDecimales = "Dal.RceAutosDal.TransformarTablaListaDecimales";
        public const string OrigenDalRceAutosDalConsultarCotizacion = "Dal.RceAutosDal.ConsultarCotizacion";
        public const string OrigenDalRceAutosDalConsultarCotizacionUbicacion = "Dal.RceAutosDal.ConsultarCotizacionUbicacion";
        public const string OrigenDalRceAutosDalConsultarReciboPago = "Dal.RceAutosDal.ConsultarReciboPago";
        public const string OrigenDalRceAutosDalConsultarFormatoPoliza = "Dal.RceAutosDal.ConsultarFormatoPoliza";
        public const string OrigenDalRceAutosDalConsultarPolizas = "Dal.RceAutosDal.ConsultarPolizas";
        public const string OrigenDalRceAutosDalConsultarCoberturasPorPlan = "Dal.RceAutosDal.ConsultarCoberturasPorPlan";
        public const string OrigenDalRceAutosDalConsultarCoberturasPorPlanLista = "Dal.RceAutosDal.ConsultarCoberturasListadoPorPlan";
        public const string OrigenDalRceAutosDalExpedirCotizacion = "Dal.RceAutosDal.ExpedirCotizacion";
        public const string OrigenDalRceAutosDalInsertarFormaPago = "Dal.RceAutosDal.InsertarFormaPago";
        public const string OrigenDalRceAutosDalTransformarTablaEntidadCotizacion = "Dal.RceAutosDal.TransformarTablaEntidadCotizacion";
        public const string OrigenDalRceAutosDalTransformarTablaEntidadUbicacion = "Dal.RceAutosDal.TransformarTablaEntidadUbicacion";
        public const string OrigenDalEnviarCertificadosDalConsultarPersona = "Dal.EnviarCertificadosDal.ConsultarPersona";
        public const string OrigenDalReportesDalConsultarReportePagosIbnr = "Dal.ReportesDal.ConsultarReportePagosIbnr";
        public const string OrigenDalReportesDalConsultarReportePagosRrc = "Dal.ReportesDal.ConsultarReportePagosRrc";
        public const string OrigenDalReportesDalConsultarReporteBalance = "Dal.ReportesDal.ConsultarReporteBalance";
        public const string OrigenDalReportesDalSqlInsertarDatosMasivoSql = "Dal.ReportesDalSql.InsertarDatosMasivoSql";
        /// <summary>
        /// The ReportesDalSysbase entries pair DataTable and Reader variants of one query name,
        /// e.g. ConsultarPagosIbnrDataTable and ConsultarPagosIbnrReader, so each result shape logs
        /// under its own origin.
        /// </summary>
        public const string OrigenDalReportesDalSysbaseConsultarPagosIbnrDataTable = "Dal.ReportesDalSysbase.ConsultarPagosIbnrDataTable";
        public const string OrigenDalReportesDalSysbaseConsultarPagosIbnrReader = "Dal.ReportesDalSysbase.ConsultarPagosIbnrReader";
        public const string OrigenDalReportesDalSysbaseConsultarReportePagosRrc = "Dal.ReportesDalSysbase.ConsultarReportePagosRrc";
        public const string OrigenDalReportesDalSysbaseConsultarPagosRrcDataTable = "Dal.ReportesDalSysbase.ConsultarPagosRrcDataTable";
        public const string OrigenDalReportesDalSysbaseConsultarPagosRrcReader = "Dal.ReportesDalSysbase.ConsultarPagosRrcReader";
        public const string OrigenDalReportesDalSysbaseConsultarReporteBalance = "Dal.ReportesDalSysbase.ConsultarReporteBalance";
        public const string OrigenDalReportesDalSysbaseConsultarBalanceDataTable = "Dal.ReportesDalSysbase.ConsultarBalanceDataTable";
        public const string OrigenDalReportesDalSysbaseConsultarBalanceReader = "Dal.ReportesDalSysbase.ConsultarBalanceReader";
        public const string OrigenDalReportesDalSysbaseConsultarOrdenesPagoDataTable = "Dal.ReportesDalSysbase.ConsultarOrdenesPagoDataTable";
        public const string OrigenDalReportesDalSysbaseConsultarReporteTerceros = "Dal.ReportesDalSysbase.ConsultarReporteTerceros";
        public const string OrigenDalReportesDalSysbaseConsultarReporteTercerosDataTable = "Dal.ReportesDalSysbase.ConsultarReporteTercerosDataTable";
        public const string OrigenDalUsuariosDalAccederUsuario = "Dal.UsuariosDa.AccederUsuario";
        public const string OrigenDalUsuariosDalConsultarAccesoPaginas = "Dal.UsuariosDal.ConsultarAccesoPaginas";
        public const string OrigenDalUsuariosDalRecuperarContrasena = "Dal.UsuariosDal.RecuperarContrasena";
        public const string OrigenDalUsuariosDalCambiarContrasena = "Dal.UsuariosDal.CambiarContrasena";
        public const string OrigenDalUsuariosPortalDalConsultarNitUsuario = "Dal.UsuariosPortalDal.ConsultarNitUsuario";
        public const string OrigenDalUsuariosPortalDalConsultarUsuario = "Dal.UsuariosPortalDal.ConsultarUsuario";
        public const string OrigenDalUsuariosPortalDalValidarRadicado = "Dal.UsuariosPortalDal.ValidarRadicado";
        public const string OrigenDalUsuariosPortalDalInsertarUsuario = "Dal.UsuariosPortalDal.InsertarUsuario";
        public const string OrigenDalUsuariosPortalDalRecuperaUsuario = "Dal.UsuariosPortalDal.RecuperaUsuario";
        public const string OrigenDalUsuariosPortalDalModificarUsuario = "Dal.UsuariosPortalDal.ModificarUsuario";
        public const string OrigenDalUsuariosPortalDalInsertarLogUsuario = "Dal.UsuariosPortalDal.InsertarLogUsuario";
        /// <summary>
        /// Origins for the logging and notification components keep the same Layer.Class.Method
        /// shape, e.g. Excepciones.LogEvento.GrabarLog.
        /// </summary>
        public const string OrigenExcepcionesLogEventoInitialiceSource = "Excepciones.LogEvento.InitialiceSource";
        public const string OrigenExcepcionesLogEventoGrabarLog = "Excepciones.LogEvento.GrabarLog";
        public const string OrigenNotificacionesEnviarCorreoEnviar = "Notificaciones.EnviarCorreo.Enviar";
        public const string OrigenServiciosServicioAdministrarAplicacionesCrearAplicacion = "Servicios.ServicioAdministrarAplicaciones.CrearAplicacion";
        public const string OrigenServiciosServicioAdministrarAplicacionesConsultarAplicacion = "Servicios.ServicioAdministrarAplicaciones.ConsultarAplicacion";
        public const string OrigenServiciosServicioAdministrarUsuariosAccederCuenta = "Servicios.ServicioAdministrarUsuarios.AccederCuenta";
        public const string OrigenServiciosServicioAdministrarUsuariosRecuperarContrasena = "Servicios.ServicioAdministrarUsuarios.RecuperarContrasena";
        public const string OrigenServiciosServicioAdministrarUsuariosCambiarContrasena = "Servicios.ServicioAdministrarUsuarios.CambiarContrasena";
        public const string OrigenUtilidadesCaptchaImagenAsingarFont = "Utilidades.CaptchaImagen.AsingarFont";
        /// <summary>
        /// Differs from InfoLogEventos only by a dot in place of a space, so the two texts do not
        /// compare equal.
        /// </summary>
        public const string OrigenPrileTiaNet = "PrileTia.Net";
        /// <summary>
        /// An array held in a public static field: both the reference and its two elements can be
        /// changed by any caller. For example, tipo_ramos_vida[0] = 5 alters it for the whole
        /// process, even though the field sits among constants.
        /// </summary>
        public static int[] tipo_ramos_vida = { 3, 19 };

        #endregion

        /// <summary>
        /// Builds a new culture on every call, so changes made by one caller never leak to another.
        /// It keeps es-CO names and formats but forces 24-hour times, a dot as the decimal
        /// separator and a comma as the group separator. For example, 1234.5 parses and prints with "." and 14:05 shows as "14:05".
        /// </summary>
        public static CultureInfo CultureInfoGeneral()
        {
            // new CultureInfo(name) returns a writable instance, which lets the setters below
            // succeed; a culture from CultureInfo.GetCultureInfo is read-only, and the same
            // assignments would throw InvalidOperationException. If the host has no es-CO data,
            // this line throws CultureNotFoundException.
            var cultureInfo = new CultureInfo("es-CO");
            // HH is the zero-padded 24-hour hour, so 9:05 PM shows as 21:05 in the short pattern
            // and 21:05:00 in the long one.
            cultureInfo.DateTimeFormat.ShortTimePattern = "HH:mm";
            cultureInfo.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            // Only the number separators change here. CurrencyDecimalSeparator and
            // PercentDecimalSeparator are separate properties left as es-CO sets them, so the "C"
            // and "P" format strings do not pick up these two lines.
            cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
            cultureInfo.NumberFormat.NumberGroupSeparator = ",";
            return cultureInfo;
        }


        /// <summary>
        /// From here on, members are static fields rather than const, so their values are read when
        /// used, and a reassignment anywhere is seen by every later reader.
        /// </summary>
        public static string ID_REQUEST = "_id_rq_";
        public static string LOG_GENERAL = "LOG_GENERAL";


        /// <summary>
        /// Defaults come in mixed types: most codes are int, but cod_agente_default,
        /// cod_sistema_default, cod_agente_neg_directo, nro_certificado_default and nro_pol_default
        /// are long, so storing one of those in an int needs an explicit cast.
        /// </summary>
        public static int cod_pto_vta_default = 24;
        public static string txt_sexo_default = "M";

        /// <summary>
        /// Ends with a backslash, so appending a file name such as "a.txt" gives
        /// C:\SISE\Temp\a.txt; nothing here creates the folder.
        /// </summary>
        public static String rutaTrabajo = "C:\\SISE\\Temp\\";
        public static int cod_item_default = 1; 
        public static int cod_operacion_default = 1; 
        public static String usuario_default = "SISTRANDO";
        public static int cod_tipo_poliza_default = 1;
        public static int cod_subramo_default = 1;
        public static int cnt_fact_default = 0;
        /// <summary>
        /// sn_suma_total_suma_aseg_default and sn_pagador_default are bool while this one is an int
        /// 0, so the sn_ prefix alone does not tell a field's type.
        /// </summary>
        public static int sn_bancaseguros_default = 0;
        public static int cod_tipo_asoc_default = 1;
        public static int nro_cuota_default = 1;
        public static int cod_estado_cuota_default = 1;
        public static int cod_estado_cobertura_default = 1;
        public static int cod_tipo_agente_default = 1;
        public static bool sn_suma_total_suma_aseg_default = true;
        public static String cod_estado_di_header_default = "I";
        public static long cod_agente_default = 9999999;
        public static long cod_sistema_default = 1;
        public static long cod_agente_neg_directo = 13158;
        public static int imp_cambio_default = 1;
        public static int cod_moneda_default = 0; //Moneda nacional
        public static int cod_tipo_tasa_default = 1;
        public static int cod_objeto_default = 1;
        public static int cod_categ_default = 1; //Categoria lingote
        public static int cod_item_categ_default = 1;
        public static String keySnStackTrace = "stackTrace";
        public static bool sn_pagador_default = true;
        public static long nro_certificado_default = 0;
        public static long nro_pol_default = 0;
        /// <summary>
        /// Fixed mail host and sender held in code; ConfiguracioServidorCorreoElectronico reads its
        /// own servidorSmtp and from values from configuration, and nothing in this class ties the
        /// two sources together.
        /// </summary>
        public static string servidorSmpt = "10.158.85.74";
        public static string usuarioFromSmtp = "Administrador_ASOATWEBREC@aseguradora.example";

        public static int cod_ppago_default = 1;//EFT

        #region Constantes Ws REcaudo

        /// <summary>
        /// Load origin labels, each a distinct text. EmisionFlamingo, EmisionGiroProtegido and
        /// EmisionCSC share the prefix Emision, so a prefix test alone would not tell them apart.
        /// </summary>
        public static String origenCargueStro = "Siniestros";
        public static String origenCargueEmisionflamingo = "EmisionFlamingo";
        public static String origenCargueEmisionGProtegido = "EmisionGiroProtegido";
        public static String origenCargueEmisionCSC = "EmisionCSC";
        public static int codAbonaTercero = 8;
        public static int codAbonaProveedor = 10;
        public static long nro_pol_Gp = 20000000; //Gp
        public static int cod_suc_Gp = 14; //Gp
        public static int cod_ramo_Gp = 75; //Gp
        /// <summary>
        /// Nullable, unlike its neighbours, so it can be set to null. A comparison such as
        /// codRamoArriendos == 60 then uses lifted operators and returns false instead of throwing.
        /// </summary>
        public static int? codRamoArriendos = 60;

        #endregion

        #region Emision Coberturas by Plan

        /// <summary>
        /// Grupos T-PARAM-COB
        /// </summary>
        public static String GRUPO_CAMPOS_CODEUDORES = "GC_CODEUDORES";
        public static String GRUPO_CAMPOS_COARRENDATARIOS = "GC_COARRENDATARIOS";

        /// <summary>
        /// Campos T_ENT
        /// </summary>
        public static String NOMBRE_CAMPO_CODEUDORES = "3_ENT_CODIGO_CODEUDOR";
        public static String NOMBRE_CAMPO_ARRENDATARIO = "3_ENT_CODIGO_COARRENDATARIO";

        #endregion

        #region Emision Arrendadores

        public static int cod_tipo_endo_defaul = 1;
        public static string descIncrementoCanonDefaul = "";

        #endregion

        #region Emisión Procesos Asincrónicos

        public static long id_persona_default = -99999;

        #endregion

        #region Mensajes

        /// <summary>
        /// Upper-case user-facing texts with no placeholders. Being static fields, not const, they
        /// can be replaced at run time, and callers read the current wording.
        /// </summary>
        public static string mensajeInaccesibleRunt = "NO FUE POSIBLE REALIZAR LA CONSULTA AL RUNT, CONTINUE EL PROCESO DE EXPEDICIÓN CON BASE EN LA TARJETA DE PROPIEDAD";
        public static string mensajeNoEncontroEnRunt = "VEHICULO NO REGISTRA EN EL RUNT, CONTINUE EL PROCESO DE EXPEDICIÓN CON BASE EN LA TARJETA DE PROPIEDAD";
        #endregion 
    }
}
