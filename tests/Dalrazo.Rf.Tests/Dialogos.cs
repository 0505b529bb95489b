using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Dalrazo.Rf.Tests
{
    /// <summary>
    /// Answers modal dialogs as a person would: once each new form is shown, the next action runs
    /// on it, usually pressing one of its buttons.
    /// </summary>
    internal static class Dialogos
    {
        static Dialogos()
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
        }

        public static void AlMostrar(params Action<Form>[] p_acciones)
        {
            var v_vistos = new HashSet<Form>();
            var v_pendientes = new Queue<Action<Form>>(p_acciones);
            var v_temporizador = new Timer { Interval = 150 };
            v_temporizador.Tick += (sender, e) =>
            {
                Form v_form = Application.OpenForms.Cast<Form>().LastOrDefault(p_form => p_form.Visible && !v_vistos.Contains(p_form));
                if (v_form == null) return;
                v_vistos.Add(v_form);
                var v_accion = v_pendientes.Dequeue();
                if (v_pendientes.Count == 0)
                {
                    v_temporizador.Stop();
                    v_temporizador.Dispose();
                }
                v_accion(v_form);
            };
            v_temporizador.Start();
        }

        /// <summary>Presses the button with each caption in turn, one per dialog shown.</summary>
        public static void Pulsar(params string[] p_textos)
        {
            AlMostrar(p_textos.Select(p_texto => (Action<Form>)(p_form => Boton(p_form, p_texto).PerformClick())).ToArray());
        }

        public static Button Boton(Control p_control, string p_texto)
        {
            return Controles<Button>(p_control).First(p_boton => p_boton.Visible && p_boton.Text.Replace("&", "") == p_texto);
        }

        public static IEnumerable<T> Controles<T>(Control p_control) where T : Control
        {
            foreach (Control v_hijo in p_control.Controls)
            {
                if (v_hijo is T) yield return (T)v_hijo;
                foreach (T v_nieto in Controles<T>(v_hijo)) yield return v_nieto;
            }
        }

        /// <summary>Raises a control's event as Windows Forms does, through its protected On… method.</summary>
        public static void Invocar(Control p_control, string p_metodo, EventArgs p_argumentos)
        {
            p_control.GetType().GetMethod(p_metodo, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(p_control, new object[] { p_argumentos });
        }

        public static string Mensaje(Form p_form)
        {
            return string.Join("|", Controles<Label>(p_form).Select(p_etiqueta => p_etiqueta.Text));
        }
    }
}
