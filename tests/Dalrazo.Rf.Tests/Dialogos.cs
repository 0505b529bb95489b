using System;
using System.Linq;
using System.Windows.Forms;

namespace Dalrazo.Rf.Tests
{
    /// <summary>
    /// Answers a modal dialog as a person would: once the form is shown, its button is pressed.
    /// </summary>
    internal static class Dialogos
    {
        static Dialogos()
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
        }

        /// <summary>Runs p_accion on the first visible form of type T, on the UI thread.</summary>
        public static void AlMostrar<T>(Action<T> p_accion) where T : Form
        {
            var v_temporizador = new Timer { Interval = 150 };
            v_temporizador.Tick += (sender, e) =>
            {
                T v_form = Application.OpenForms.OfType<T>().FirstOrDefault(p_form => p_form.Visible);
                if (v_form == null) return;
                v_temporizador.Stop();
                v_temporizador.Dispose();
                p_accion(v_form);
            };
            v_temporizador.Start();
        }

        public static void Pulsar(string p_texto)
        {
            AlMostrar<Form>(p_form => Boton(p_form, p_texto).PerformClick());
        }

        public static Button Boton(Control p_control, string p_texto)
        {
            return Controles<Button>(p_control).First(p_boton => p_boton.Visible && p_boton.Text.Replace("&", "") == p_texto);
        }

        public static System.Collections.Generic.IEnumerable<T> Controles<T>(Control p_control) where T : Control
        {
            foreach (Control v_hijo in p_control.Controls)
            {
                if (v_hijo is T) yield return (T)v_hijo;
                foreach (T v_nieto in Controles<T>(v_hijo)) yield return v_nieto;
            }
        }
    }
}
