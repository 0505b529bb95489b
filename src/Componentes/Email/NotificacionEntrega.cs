/*
 * Four delivery-notification options; Ninguna is zero, so it is the default value.
 */
namespace Dalrazo.Rf.Componentes.Email
{
    public enum NotificacionEntrega { Ninguna, EntregaSatisfactoria, EntregaFallida, EntregaAplazada }
}
