/*
 * Sends an HTML email through Gmail's SMTP server with fixed settings, taking only the account's
 * user name and password. Enviar builds the MailMessage the same way Mensaje does, from
 * recipients, subject, attachments, HTML body, notification and priority, and sends it
 * synchronously with the stored credentials.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;

namespace Dalrazo.Rf.Componentes.Email
{
    public class MensajeGmail : IMensaje
    {
        private NetworkCredential credencialesEnvio;

        public string Remitente { get; set; }
        public string[] Destinatarios { get; set; }
        public string[] DestinatariosCopia { get; set; }
        public string[] DestinatariosOcultos { get; set; }
        public string Asunto { get; set; }
        public Adjunto[] Adjuntos { get; set; }
        public string Texto { get; set; }
        public NotificacionEntrega Notificacion { get; set; }
        public PrioridadMensaje Prioridad { get; set; }

        /// <summary>
        /// Delivery notification defaults to failures only; Prioridad keeps its enum default until
        /// it is set.
        /// </summary>
        public MensajeGmail(string p_usuario, string p_password)
        {
            credencialesEnvio = new NetworkCredential(p_usuario, p_password);
            Notificacion = NotificacionEntrega.EntregaFallida;
        }

        /// <summary>
        /// Null recipient and attachment arrays count as empty, but Remitente must be set.
        /// Disposing the message also disposes its attachments.
        /// </summary>
        public void Enviar()
        {
            using (MailMessage v_email = new MailMessage())
            {
                v_email.From = new MailAddress(Remitente);

                foreach (string v_destinatario in Destinatarios ?? Enumerable.Empty<string>())
                    v_email.To.Add(v_destinatario);

                foreach (string v_destinatario in DestinatariosCopia ?? Enumerable.Empty<string>())
                    v_email.CC.Add(v_destinatario);

                foreach (string v_destinatario in DestinatariosOcultos ?? Enumerable.Empty<string>())
                    v_email.Bcc.Add(v_destinatario);

                v_email.Subject = Asunto;

                foreach (Adjunto v_adjunto in Adjuntos ?? Enumerable.Empty<Adjunto>())
                    v_email.Attachments.Add(v_adjunto.CrearAdjuntoCorreo());

                v_email.Body = Texto;
                v_email.IsBodyHtml = true;

                // Unmapped notification values throw InvalidOperationException before any
                // connection is made.
                switch (Notificacion)
                {
                    case NotificacionEntrega.EntregaSatisfactoria:
                        v_email.DeliveryNotificationOptions = DeliveryNotificationOptions.OnSuccess;
                        break;
                    case NotificacionEntrega.EntregaFallida:
                        v_email.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
                        break;
                    case NotificacionEntrega.EntregaAplazada:
                        v_email.DeliveryNotificationOptions = DeliveryNotificationOptions.Delay;
                        break;
                    case NotificacionEntrega.Ninguna:
                        v_email.DeliveryNotificationOptions = DeliveryNotificationOptions.None;
                        break;

                    default:
                        throw new InvalidOperationException();
                }

                // An unmapped priority also throws before sending.
                switch (Prioridad)
                {
                    case PrioridadMensaje.Normal:
                        v_email.Priority = MailPriority.Normal;
                        break;
                    case PrioridadMensaje.Baja:
                        v_email.Priority = MailPriority.Low;
                        break;
                    case PrioridadMensaje.Alta:
                        v_email.Priority = MailPriority.High;
                        break;

                    default:
                        throw new InvalidOperationException();
                }

                // On port 587 with EnableSsl, SmtpClient upgrades the connection with STARTTLS
                // before it authenticates. Host, port and SSL cannot be changed by callers, and
                // the credentials are always sent.
                using (SmtpClient v_smtp = new SmtpClient()
                                        {
                                            Credentials = credencialesEnvio,
                                            Port = 587,
                                            Host = "smtp.gmail.com",
                                            EnableSsl = true
                                        })
                    v_smtp.Send(v_email);
            }
        }
    }
}
