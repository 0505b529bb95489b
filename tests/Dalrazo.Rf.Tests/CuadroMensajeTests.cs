/*
 * Checks the message box that CuadroMensaje.Abrir opens. Flag buttons return a DialogResult, and
 * custom captions return the position of the one pressed. A long text must fit its label, and
 * alerts configured in a Contexto format their text and fall back to an error alert when missing.
 * Each test queues its answers with Dialogos before the blocking Abrir call, because the helper's
 * timer only acts once a visible dialog appears and the call returns when a button closes it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalrazo.Datos;
using Xunit;

namespace Dalrazo.Rf.Tests
{
    public class CuadroMensajeTests
    {
        [Fact]
        public void LosBotonesDeBanderaYLosPersonalizadosDevuelvenLoPulsado()
        {
            Dialogos.Pulsar("No");
            // The flags combine with |, and the result is the DialogResult of the pressed button,
            // here No.
            Assert.Equal(DialogResult.No, CuadroMensaje.Abrir("¿Seguimos?", BotonCuadroMensaje.Si | BotonCuadroMensaje.No));

            Dialogos.Pulsar("Palé");
            // With captions instead of flags the result counts from 1: "Palé" is the second of
            // three, so 2.
            Assert.Equal(2, CuadroMensaje.Abrir("¿Qué etiqueta?", "Caja", "Palé", "Ninguna"));

            using (var v_propietario = new Form())
            {
                Dialogos.Pulsar("Cancelar");
                // The overload with an owner form gives the same kind of result; the owner is
                // disposed when the using block ends.
                Assert.Equal(DialogResult.Cancel, CuadroMensaje.Abrir(v_propietario, "¿Salir?", BotonCuadroMensaje.Aceptar | BotonCuadroMensaje.Cancelar));
            }
        }

        [Fact]
        public void UnMensajeLargoCabeEnteroTambienConLaLetraAjustada()
        {
            const string v_mensaje = "La ubicación A-03-02 está llena.\nDeje los 12 bultos del pedido 4471 en la zona de tránsito T1 y avise al jefe de turno antes de seguir con la ruta.";
            try
            {
                // Runs once with no arguments and once with a 480*800 screen and font adjusting
                // on, so the message must fit at both font sizes.
                foreach (var v_argumentos in new[] { new string[0], new[] { "pantalla=480*800", "ajustar=si" } })
                {
                    // Argumentos drives Entorno's screen and font settings; the finally block
                    // restores empty arguments and clears Pantalla and Resolucion so later tests
                    // start from defaults.
                    Entorno.Argumentos = new ArgumentosOracle(v_argumentos);
                    Size v_necesario = Size.Empty, v_etiqueta = Size.Empty;
                    Dialogos.AlMostrar(p_form =>
                    {
                        Label v_label = Dialogos.Controles<Label>(p_form).Single();
                        // A height of 0 in the proposed size leaves height unlimited, so this is
                        // the height the whole message needs when wrapped at the label's width.
                        v_necesario = TextRenderer.MeasureText(v_mensaje, v_label.Font, new Size(v_label.Width, 0), TextFormatFlags.WordBreak);
                        v_etiqueta = v_label.Size;
                        Dialogos.Boton(p_form, "Aceptar").PerformClick();
                    });
                    CuadroMensaje.Abrir(v_mensaje, BotonCuadroMensaje.Aceptar);
                    // The label must be at least that tall; the lower bound of 1 also fails if the
                    // handler never ran and v_necesario stayed Size.Empty.
                    Assert.InRange(v_necesario.Height, 1, v_etiqueta.Height);
                }
            }
            finally
            {
                Entorno.Argumentos = new ArgumentosOracle(new string[0]);
                Entorno.Pantalla = null;
                Entorno.Resolucion = null;
            }
        }

        [Fact]
        public void LaAlertaConfiguradaDevuelveElHuecoDelBotonYFormateaSuTexto()
        {
            var v_contexto = new Contexto();
            // Keys join screen and code with a slash. Buttons sit in numbered slots, and the
            // result is the slot of the pressed button rather than its order on screen: "No" is
            // Boton4, so 4.
            v_contexto.Alertas["UBICAR/CONFIRMAR"] = new Alerta { Texto = "¿Ubicar en {0}?", Boton2 = "Sí", Boton4 = "No", BotonPredeterminado = 4 };
            string v_texto = null;

            Dialogos.AlMostrar(p_form => { v_texto = Dialogos.Mensaje(p_form); Dialogos.Boton(p_form, "No").PerformClick(); });
            // The trailing argument fills {0}, giving "¿Ubicar en A-01?".
            Assert.Equal(4, CuadroMensaje.Abrir(v_contexto, "UBICAR", "CONFIRMAR", "A-01"));
            Assert.Contains("¿Ubicar en A-01?", v_texto);
        }

        [Fact]
        public void UnaAlertaQueFaltaMuestraElAvisoYReintentaLaBusqueda()
        {
            var v_contexto = new Contexto();
            string v_aviso = null;
            // The person presses "Reintentar" on the error alert once the missing alert exists.
            Dialogos.AlMostrar(
                p_form =>
                {
                    v_aviso = Dialogos.Mensaje(p_form);
                    // The alert is added while the error dialog is still open so that the retry
                    // finds it; the second action then answers that alert with "Sí".
                    v_contexto.Alertas["UBICAR/CONFIRMAR"] = new Alerta { Texto = "¿Ubicar?", Boton1 = "Sí", Boton2 = "No" };
                    Dialogos.Boton(p_form, "Reintentar").PerformClick();
                },
                p_form => Dialogos.Boton(p_form, "Sí").PerformClick());
            // "Sí" sits in Boton1, so 1; the error dialog shown first named the missing code.
            Assert.Equal(1, CuadroMensaje.Abrir(v_contexto, "UBICAR", "CONFIRMAR"));
            Assert.Contains("CONFIRMAR", v_aviso);

            // The fallback alert gets the screen and the code; any button but the first gives up.
            v_contexto.Alertas["*NET/SIN_ALERTA"] = new Alerta { Texto = "Falta la alerta {1} de {0}", Boton1 = "Reintentar", Boton2 = "Salir" };
            Dialogos.AlMostrar(p_form => { v_aviso = Dialogos.Mensaje(p_form); Dialogos.Boton(p_form, "Salir").PerformClick(); });
            // Pressing "Salir", Boton2 of the fallback, makes Abrir throw instead of returning a
            // slot.
            Assert.Throws<Exception>(() => CuadroMensaje.Abrir(v_contexto, "EXPEDIR", "ETIQUETA"));
            // {0} receives the screen and {1} the code, so the text reads "Falta la alerta
            // ETIQUETA de EXPEDIR".
            Assert.Contains("Falta la alerta ETIQUETA de EXPEDIR", v_aviso);

            // Three retries are all it takes.
            Dialogos.Pulsar("Reintentar", "Reintentar", "Reintentar");
            // Nothing adds the alert here, so each queued press of "Reintentar" meets the same
            // error dialog, and then Abrir throws.
            Assert.Throws<Exception>(() => CuadroMensaje.Abrir(v_contexto, "EXPEDIR", "ETIQUETA"));
        }
    }
}
