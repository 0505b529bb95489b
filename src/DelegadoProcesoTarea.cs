/*
 * Delegate types for task bodies, with or without a result and with or without a
 * NotificadorProgreso, plus the signature of the progress event.
 */
namespace Dalrazo.Rf
{
    public delegate void DelegadoInformarProgreso(object sender, ArgumentosInformarProgreso e);

    public delegate void DelegadoProcesoTarea();

    public delegate void DelegadoProcesoTareaConNotificacion(NotificadorProgreso mensajero);

    public delegate TResultado DelegadoProcesoTarea<TResultado>();

    public delegate TResultado DelegadoProcesoTareaConNotificacion<TResultado>(NotificadorProgreso mensajero);
}
