/*
 * Base class for rule engines. The constructor reflects over the concrete type's instance methods
 * marked with MetodoValidacion and binds each one as a parameterless void delegate keyed by its
 * priority. Validar runs the rules in ascending priority against one shared result object. It
 * stops at the first rule that throws or sets estado to ERROR, recording that rule's method name
 * and a message. GetResultado returns the same object cast back to T.
 */
using PrileTia.Utilidades.Generales.Extenciones;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrileTia.Utilidades.Generales.Validaciones
{
    public abstract class MotorValidacionBase<T> where T : IResultadoProceso
    {
        protected Dictionary<int, Delegate> _listadoReglas;

        protected IResultadoProceso _resultadoProceso;

        /// <summary>
        /// Rules are bound here in the base constructor, so a registration problem makes
        /// construction itself fail.
        /// </summary>
        public MotorValidacionBase(T objetoResultado)
        {
            _listadoReglas = new Dictionary<int, Delegate>();

            _resultadoProceso = objetoResultado;

            BindingFunctions();
        }

        public T GetResultado()
        {
            return (T)_resultadoProceso;
        }

        public virtual IResultadoProceso Validar()
        {
            // Only estado is reset on each run. mensaje and regla keep earlier values, so a
            // leftover message stops an exception's message from being copied in.
            _resultadoProceso.estado = Enumeraciones.SEVERIDAD_ERROR.OK;

            foreach (var metodo in _listadoReglas.OrderBy(a => a.Key))
            {
                try
                {
                    // DynamicInvoke wraps a rule's exception in TargetInvocationException, so exc
                    // itself is the wrapper.
                    metodo.Value.DynamicInvoke();
                }
                catch (Exception exc)
                {
                    _resultadoProceso.estado = Enumeraciones.SEVERIDAD_ERROR.ERROR;

                    // Cuando se genera un error sin mensaje, la descripción se toma directamente de la excepción
                    if(String.IsNullOrWhiteSpace(_resultadoProceso.mensaje))
                    _resultadoProceso.mensaje = exc.RecuperarExceptionInicial().Message;
                }

                // A rule can fail without throwing by setting estado to ERROR itself. For example,
                // with rules at priorities 1, 2 and 3, if rule 2 fails, rule 3 never runs and
                // regla holds rule 2's method name.
                if (_resultadoProceso.estado == Enumeraciones.SEVERIDAD_ERROR.ERROR)
                {
                    _resultadoProceso.regla = metodo.Value.Method.Name;
                    break;
                }
            }

            return _resultadoProceso;
        }

        private void BindingFunctions()
        {
            // Private methods are included, so rules need not be public.
            MethodInfo[] listado = this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

            foreach (var metodoItem in listado)
            {
                var attributes = metodoItem.GetCustomAttributes(typeof(MetodoValidacion), true).FirstOrDefault();

                if (attributes != null)
                {
                    var tmpAttribute = attributes as MetodoValidacion;

                    var prioridad = tmpAttribute.prioridad.GetValueOrDefault();

                    try
                    {
                        // The method must match ProcValidacion, with no parameters and a void
                        // return; otherwise binding throws.
                        var metodoParaEjecutar = Delegate.CreateDelegate(typeof(ProcValidacion), this, metodoItem, true);
                        // A second rule with the same priority makes Add throw, and it is reported
                        // through the ArgumentException below.
                        _listadoReglas.Add(prioridad, metodoParaEjecutar);
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException(string.Format("La regla {0} con prioridad {1} no se pudo registrar.", metodoItem.Name, prioridad), ex);
                    }
                }
            }
        }

        protected delegate void ProcValidacion();
    }
}
