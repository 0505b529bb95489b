/*
 * A trace listener that forwards text to another listener and prefixes each new line with the
 * current time. Line breaks inside a message become a line break followed by the time and a dash.
 * salto remembers whether the next write starts a new line.
 */
using System;
using System.Diagnostics;

namespace Dalrazo.Rf.Componentes.Seguimiento
{
    internal class ListenerConFormato : TraceListener
    {
        private TraceListener listener;
        private bool salto;

        public ListenerConFormato(TraceListener p_listener)
        {
            listener = p_listener;
            salto = true;
        }

        public override void Write(string p_mensaje)
        {
            Escribir(p_mensaje);
        }

        public override void WriteLine(string p_mensaje)
        {
            EscribirYSaltar(p_mensaje);
        }

        /// <summary>
        /// Each Environment.NewLine, then each remaining line feed and form feed, first becomes a
        /// marker string plus the time, and then each marker becomes Environment.NewLine. So a,
        /// line break, b turns into a, newline, time - b.
        /// </summary>
        private void Escribir(string p_mensaje)
        {
            p_mensaje =
                p_mensaje
                    .Replace(Environment.NewLine, string.Format("... .- .-.. - ---{0} - ", DateTime.Now.ToString()))
                    .Replace("\n", string.Format("... .- .-.. - ---{0} - ", DateTime.Now.ToString()))
                    .Replace("\f", string.Format("... .- .-.. - ---{0} - ", DateTime.Now.ToString()))
                    .Replace("... .- .-.. - ---", Environment.NewLine);

            if (salto)
                listener.Write(string.Format("{0} - {1}", DateTime.Now, p_mensaje));
            else
                listener.Write(p_mensaje);
            // A following Write gets a time prefix only if this text, after the rewrite, ends with
            // Environment.NewLine.
            salto = p_mensaje.EndsWith(Environment.NewLine);
        }

        private void EscribirYSaltar(string p_mensaje)
        {
            p_mensaje =
                p_mensaje
                    .Replace(Environment.NewLine, string.Format("... .- .-.. - ---{0} - ", DateTime.Now.ToString()))
                    .Replace("\n", string.Format("... .- .-.. - ---{0} - ", DateTime.Now.ToString()))
                    .Replace("\f", string.Format("... .- .-.. - ---{0} - ", DateTime.Now.ToString()))
                    .Replace("... .- .-.. - ---", Environment.NewLine);

            if (salto)
                listener.WriteLine(string.Format("{0} - {1}", DateTime.Now, p_mensaje));
            else
                listener.WriteLine(p_mensaje);
            // After WriteLine the next message always starts a new line, so it gets its time
            // prefix.
            salto = true;
        }
    }
}
