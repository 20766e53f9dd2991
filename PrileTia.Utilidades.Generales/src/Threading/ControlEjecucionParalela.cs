/*
 * Holds the shared state for controlling a timer-driven task: a state flag that starts as
 * DISPONIBLE, a timer reference, and a cancellation source whose token is captured once in the
 * constructor.
 */
using PrileTia.Utilidades.Generales.Enumeraciones;
using System.Threading;

namespace PrileTia.Utilidades.Generales.Threading
{
    public class ControlEjecucionParalela
    {
        /// <summary>
        /// volatile makes each read see the latest write from any thread. It does not make a read
        /// followed by a write atomic.
        /// </summary>
        volatile ESTADO_TEMPORIZADOR _estadoTmp;

        public ControlEjecucionParalela() {
            this.estadoTemporizador = ESTADO_TEMPORIZADOR.DISPONIBLE;

            this.tokensSource = new CancellationTokenSource();
            // The token is taken once here, so assigning a new tokensSource later does not update
            // token.
            this.token = tokensSource.Token;
        }

        public Timer temporizadorRef { get; set; }

        public ESTADO_TEMPORIZADOR estadoTemporizador {
            get {
                return this._estadoTmp;
            }
            set {
                this._estadoTmp = value;
            }
        }

        public CancellationTokenSource tokensSource { get; set; }

        public CancellationToken token { get; set; }
    }
}
