/*
 * A trace listener that keeps only the most recent messages in a first-in, first-out queue. Write
 * and WriteLine each store one entry, and Mensajes returns a copy in arrival order.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalrazo.Rf.Componentes.Seguimiento
{
    public class HistorialTrazas : TraceListener
    {
        private Queue<string> mensajes;

        public int NumeroMensajes
        {
            get;
            private set;
        }

        public HistorialTrazas(int p_numeroMensajes)
        {
            NumeroMensajes = p_numeroMensajes;
            mensajes = new Queue<string>(p_numeroMensajes);
        }

        public override void Write(string p_message)
        {
            GuardarMensaje(p_message);
        }

        public override void WriteLine(string p_message)
        {
            GuardarMensaje(p_message);
        }

        /// <summary>
        /// With NumeroMensajes 2, storing a, b and c leaves b and c; with 0, nothing is kept.
        /// </summary>
        private void GuardarMensaje(string p_mensaje)
        {
            mensajes.Enqueue(p_mensaje);
            if (mensajes.Count > NumeroMensajes)
            {
                mensajes.Dequeue();
            }
        }

        public string[] Mensajes
        {
            get
            {
                return mensajes.ToArray();
            }
        }
    }
}
