using System;

namespace Dalrazo.Rf
{
    public class ArgumentosInformarProgreso : EventArgs
    {
        public ArgumentosInformarProgreso(int p_porcentajeProgreso, string p_descripcion)
        {
            PorcentajeProgreso = p_porcentajeProgreso;
            Descripcion = p_descripcion;
        }

        public int PorcentajeProgreso { get; private set; }

        public string Descripcion { get; private set; }
    }

    /// <summary>
    /// Handed to a running process so that the text it reports shows in the progress window.
    /// </summary>
    public class NotificadorProgreso : IConNotificacionProgreso
    {
        internal event DelegadoInformarProgreso InformarProgreso;

        public void Informar(string mensaje)
        {
            InformarProgreso?.Invoke(this, new ArgumentosInformarProgreso(0, mensaje));
        }
    }

    /// <summary>
    /// Runs a process under the progress window.
    /// </summary>
    public static class Tarea
    {
        private class TareaDelegado<TResultado> : ITarea
        {
            private readonly Func<NotificadorProgreso, TResultado> proceso;
            private readonly NotificadorProgreso notificador = new NotificadorProgreso();

            public TareaDelegado(Func<NotificadorProgreso, TResultado> p_proceso)
            {
                proceso = p_proceso;
            }

            public TResultado Resultado { get; private set; }

            public event DelegadoInformarProgreso InformarProgreso
            {
                add { notificador.InformarProgreso += value; }
                remove { notificador.InformarProgreso -= value; }
            }

            public void Ejecutar()
            {
                Resultado = proceso(notificador);
            }
        }

        public static ResultadoTarea Ejecutar(DelegadoProcesoTarea p_proceso, bool p_permitirCancelar = true)
        {
            object v_resultado;
            return EjecutarTarea<object>(p_notificador => { p_proceso(); return null; }, out v_resultado, p_permitirCancelar);
        }

        public static ResultadoTarea Ejecutar(DelegadoProcesoTareaConNotificacion p_proceso, bool p_permitirCancelar = true)
        {
            object v_resultado;
            return EjecutarTarea<object>(p_notificador => { p_proceso(p_notificador); return null; }, out v_resultado, p_permitirCancelar);
        }

        public static ResultadoTarea Ejecutar<TResultado>(DelegadoProcesoTarea<TResultado> p_proceso, out TResultado p_resultado, bool p_permitirCancelar = true)
        {
            return EjecutarTarea<TResultado>(p_notificador => p_proceso(), out p_resultado, p_permitirCancelar);
        }

        public static ResultadoTarea Ejecutar<TResultado>(DelegadoProcesoTareaConNotificacion<TResultado> p_proceso, out TResultado p_resultado, bool p_permitirCancelar = true)
        {
            return EjecutarTarea<TResultado>(p_notificador => p_proceso(p_notificador), out p_resultado, p_permitirCancelar);
        }

        /// <summary>
        /// A process that throws has its exception rethrown here; a cancelled one gives Cancelado
        /// and the default result.
        /// </summary>
        private static ResultadoTarea EjecutarTarea<TResultado>(Func<NotificadorProgreso, TResultado> p_proceso, out TResultado p_resultado, bool p_permitirCancelar)
        {
            var v_tarea = new TareaDelegado<TResultado>(p_proceso);
            bool v_terminado = FormularioProgreso.Ejecutar(v_tarea, p_permitirCancelar);
            p_resultado = v_terminado ? v_tarea.Resultado : default(TResultado);
            return v_terminado ? ResultadoTarea.Terminado : ResultadoTarea.Cancelado;
        }
    }
}
