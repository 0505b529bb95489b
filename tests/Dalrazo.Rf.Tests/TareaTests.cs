/*
 * Tests Tarea.Ejecutar, which runs work while showing a progress form and returns a
 * ResultadoTarea. The cases are a finished task with its result, a task cancelled from the form,
 * and an exception that comes back to the caller.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Dalrazo.Rf.Tests
{
    public class TareaTests
    {
        [Fact]
        public void LaTareaMuestraSuAvisoYDevuelveSuResultado()
        {
            string v_visto = null;
            // A WinForms timer ticks on the UI thread while Ejecutar waits, checking every 50 ms
            // for a visible label with the reported text.
            var v_temporizador = new System.Windows.Forms.Timer { Interval = 50 };
            v_temporizador.Tick += (sender, e) =>
            {
                var v_etiqueta = Application.OpenForms.Cast<Form>().SelectMany(p_form => Dialogos.Controles<Label>(p_form)).FirstOrDefault(p_etiqueta => p_etiqueta.Text == "Leyendo etiquetas");
                if (v_etiqueta != null && v_etiqueta.Visible) { v_visto = v_etiqueta.Text; v_temporizador.Stop(); }
            };
            v_temporizador.Start();

            int v_resultado;
            // The work sleeps a second so the notice stays up long enough for the timer to see it;
            // the out argument receives 42.
            var v_estado = Tarea.Ejecutar(p_notificador => { p_notificador.Informar("Leyendo etiquetas"); Thread.Sleep(1000); return 42; }, out v_resultado);

            v_temporizador.Dispose();
            Assert.Equal(ResultadoTarea.Terminado, v_estado);
            Assert.Equal(42, v_resultado);
            Assert.Equal("Leyendo etiquetas", v_visto);
        }

        [Fact]
        public void CancelarDevuelveCanceladoYUnErrorLlegaAlLlamador()
        {
            Dialogos.Pulsar("Cancelar");
            // The 3 second task is still running when the helper presses Cancelar after its first
            // 150 ms tick, so the state is Cancelado.
            Assert.Equal(ResultadoTarea.Cancelado, Tarea.Ejecutar(() => Thread.Sleep(3000)));

            // The same exception type and message come out of Ejecutar, not a wrapping exception.
            var v_error = Assert.Throws<InvalidOperationException>(() => Tarea.Ejecutar(() => { throw new InvalidOperationException("sin conexión"); }));
            Assert.Equal("sin conexión", v_error.Message);
        }
    }
}
