/*
 * Contract for an email message whose sender, recipient lists, subject, attachments, text,
 * delivery notification and priority are properties. Enviar sends the message.
 */
namespace Dalrazo.Rf.Componentes.Email
{
    public interface IMensaje
    {
        string Remitente { get; set; }

        string[] Destinatarios { get; set; }

        string[] DestinatariosCopia { get; set; }

        string[] DestinatariosOcultos { get; set; }

        string Asunto { get; set; }

        Adjunto[] Adjuntos { get; set; }

        string Texto { get; set; }

        NotificacionEntrega Notificacion { get; set; }

        PrioridadMensaje Prioridad { get; set; }

        void Enviar();
    }
}
