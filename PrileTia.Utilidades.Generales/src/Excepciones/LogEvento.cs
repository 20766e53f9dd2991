/*
 * Writes entries to the Windows Event Log. Each EscribirLogEventos overload first stores the
 * origin, message and optionally an exception and entry type in the instance's fields. It then
 * formats them through Mensaje and writes under the fixed source "PrileTia Net", creating that
 * source through CrearLog when it is missing. Any failure is sent to Trace and not thrown, so
 * callers such as exception constructors never fail because of logging. The constructor taking
 * TIPOSISTEMAS registers a per-system source up front instead.
 */
using System;
using System.Diagnostics;
using PrileTia.Utilidades.Generales.Enumeraciones;

namespace PrileTia.Utilidades.Generales.Excepciones
{
	public class LogEvento : IDisposable
	{
		/// <summary>
		/// The fields persist between calls, so the instance keeps the last written values and is
		/// not suited to concurrent use.
		/// </summary>
		private EventLogEntryType _tipo;
		private string _mensaje;
		private Exception _excepcion;
		private string _origen;
        private string _nombreAplicativo;
		private string _fuente;

        public LogEvento()
		{
		}

        /// <summary>
        /// Can throw ArgumentException for an unsupported system, or a wrapping Exception when the
        /// source cannot be checked or created.
        /// </summary>
        public LogEvento(TIPOSISTEMAS aplicacion)
		{
            InitialiceSource(aplicacion);
		}

        private void InitialiceSource(TIPOSISTEMAS aplicacion)
        {
            // Enum-to-string concatenation uses the member name, e.g. TIPOSISTEMAS.Soat gives
            // _fuente "Soat_Log" and _nombreAplicativo "Soat". Any value without a case throws.
            switch (aplicacion)
            {
                case TIPOSISTEMAS.Soat:
                    _fuente = TIPOSISTEMAS.Soat + "_Log";
                    _nombreAplicativo = TIPOSISTEMAS.Soat.ToString();
                    break;
                case TIPOSISTEMAS.Cumplimiento:
                    _fuente = TIPOSISTEMAS.Cumplimiento + "_Log";
                    _nombreAplicativo = TIPOSISTEMAS.Cumplimiento.ToString();
                    break;
                case TIPOSISTEMAS.Poliza:
                    _fuente = TIPOSISTEMAS.Poliza + "_Log";
                    _nombreAplicativo = TIPOSISTEMAS.Poliza.ToString();
                    break;
                case TIPOSISTEMAS.Judicial:
                    _fuente = TIPOSISTEMAS.Judicial + "_Log";
                    _nombreAplicativo = TIPOSISTEMAS.Judicial.ToString();
                    break;
                case TIPOSISTEMAS.Wssoat:
                    _fuente = TIPOSISTEMAS.Wssoat + "_Log";
                    _nombreAplicativo = TIPOSISTEMAS.Wssoat.ToString();
                    break;
                case TIPOSISTEMAS.Wssoatyap:
                    _fuente = TIPOSISTEMAS.Wssoatyap + "_Log";
                    _nombreAplicativo = TIPOSISTEMAS.Wssoatyap.ToString();
                    break;
                default:
                    throw new ArgumentException(string.Format("El Sistema {0} no es soportado.", aplicacion));
            }

            try
            {
                // The source is registered in a log of the same name, so each system gets its own
                // log.
                if (!EventLog.SourceExists(_fuente))
                {
                    EventLog.CreateEventSource(_fuente, _fuente);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("No se pudo crear la sección {0} en el Event Log", _fuente), ex);
            }
        }

		public string Origen
		{
			get{ return _origen; }
            set { _origen = value; }
		}

		public Exception Excepcion
		{
			get{ return _excepcion; }
            set { _excepcion = value; }
		}

		public EventLogEntryType Tipo
		{
			get{ return _tipo; }
            set { _tipo = value; }
		}

		/// <summary>
		/// Example: origin "Modulo", message "fallo" and no exception give "Modulo: fallo. .". An
		/// exception that has not been thrown yet has a null StackTrace, which string.Format prints
		/// as empty.
		/// </summary>
		public string Mensaje
		{
			get
			{ return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}. {2}.", _origen, _mensaje, _excepcion != null ? _excepcion.StackTrace : string.Empty); }
		}

		/// <summary>
		/// Creates the source in its own log and writes an Information entry to confirm it. It
		/// returns false after tracing the error, so the caller skips the write.
		/// </summary>
		private static bool CrearLog(string nombreLog)
		{
			bool retorno = false;
			try
			{
				EventLog.CreateEventSource(nombreLog, nombreLog);
				using (EventLog el = new EventLog())
				{
					el.Source = nombreLog;
					el.Log = nombreLog;
					el.Source = nombreLog;
					el.WriteEntry("El log de eventos de la libreria ha sido creado correctamente.", EventLogEntryType.Information);
				}
				retorno = true;
			}
			catch(Exception ex)
			{
				Trace.WriteLine(ex.Message);
				retorno = false;
			}
			return retorno;
		}

		/// <summary>
		/// Writes as Error. _excepcion is not reset, so a value set by an earlier call on the same
		/// instance still appears in Mensaje.
		/// </summary>
		public void EscribirLogEventos(string origenEvento, string mensaje)
		{
            using (EventLog el = new EventLog())
            {
                try
                {
                    this._origen = origenEvento;
                    _mensaje = mensaje;

                    bool crearLogOk = true;
                    // The entry is written under the registered source "PrileTia Net"; the origin
                    // leads the message.
                    if (!EventLog.SourceExists("PrileTia Net"))
                    {
                        crearLogOk = CrearLog("PrileTia Net");
                    }
                    if (crearLogOk)
                    {
                        el.Source = "PrileTia Net";
                        el.WriteEntry(this.Mensaje, EventLogEntryType.Error);
                    }
                }
				catch (Exception ex)
				{
					Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}. {1}", this.Mensaje, ex.Message));
				}
            }
		}

		/// <summary>
		/// Same flow as the two-argument overload, but it stores the exception so that its stack
		/// trace ends the message; the type is always Error.
		/// </summary>
		public void EscribirLogEventos(string origenEvento, string mensaje, Exception excepcion)
		{
			using (EventLog el = new EventLog())
			{
				try
				{
					this._origen = origenEvento;
					_mensaje = mensaje;
					_excepcion = excepcion;

					bool crearLogOk = true;
					if(!EventLog.SourceExists("PrileTia Net"))
					{
						crearLogOk = CrearLog("PrileTia Net");
					}
					if(crearLogOk)
					{
						el.Source = "PrileTia Net";
						el.WriteEntry(this.Mensaje, EventLogEntryType.Error);
					}
				}
				catch(Exception ex)
				{
					Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}. {1}", this.Mensaje, ex.Message));
				}
			}
		}

        /// <summary>
        /// The only overload that chooses the entry type, mapping it through ObtenerTipoEntrada and
        /// keeping it in _tipo.
        /// </summary>
        public void EscribirLogEventos(string origenEvento, string mensaje, TIPOSMENSAJELOG tipoMensaje, Exception excepcion)
        {
            using (EventLog el = new EventLog())
            {
                try
                {
                    this._origen = origenEvento;
                    this._mensaje = mensaje;
                    this._tipo = ObtenerTipoEntrada(tipoMensaje);
                    this._excepcion = excepcion;

                    bool crearLogOk = true;
                    if (!EventLog.SourceExists("PrileTia Net"))
                    {
                        crearLogOk = CrearLog("PrileTia Net");
                    }
                    if (crearLogOk)
                    {
                        el.Source = "PrileTia Net";
                        el.WriteEntry(this.Mensaje, this._tipo);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}. {1}", this.Mensaje, ex.Message));
                }
            }
        }

		/// <summary>
		/// Devuelve el tipo de evento para el log
		/// </summary>
		/// <param name="tipoMensaje">Tipo de Mensaje</param>
		/// <returns>el tipo del evento</returns>
		private static EventLogEntryType ObtenerTipoEntrada(TIPOSMENSAJELOG tipoMensaje)
		{
			// Advertencia maps to Warning and Error maps to Error; any other value falls through
			// to Information.
			EventLogEntryType retorno = EventLogEntryType.Information;
			switch(tipoMensaje)
			{
				case TIPOSMENSAJELOG.Advertencia:
					retorno = EventLogEntryType.Warning;
					break;
				case TIPOSMENSAJELOG.Error:
					retorno = EventLogEntryType.Error;
					break;
			}
			return retorno;
		}

		/// <summary>
		/// Holds no resources; each EventLog is disposed by its own using block.
		/// </summary>
		public void Dispose()
		{
		}
    }
}
