/*
 * Sends an HTML email through SmtpClient, built from the properties set on the object. The
 * constructors fix the SMTP server settings and default the delivery notification to failures
 * only. Enviar builds a MailMessage from the recipients, subject, attachments and body, maps the
 * notification and priority enums, and sends it synchronously. Null recipient or attachment arrays
 * are treated as empty.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;

namespace Dalrazo.Rf.Componentes.Email
{
    public class Mensaje : IMensaje
    {
        private string host;
        private int puerto;
        private bool ssl;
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
        /// int.MinValue marks an unset port. No host or credentials are given, so sending with this
        /// constructor uses the SmtpClient's configured values (system.net/mailSettings).
        /// </summary>
        public Mensaje() : this(null, null, null, int.MinValue) { }

        public Mensaje(string p_usuario, string p_password, string p_host, int p_puerto) : this(p_usuario, p_password, p_host, p_puerto, false) { }

        public Mensaje(string p_usuario, string p_password, string p_host, int p_puerto, bool p_ssl) : this(p_usuario, p_password, p_host, p_puerto, p_ssl, null) { }

        /// <summary>
        /// A non-null p_dominio gives domain credentials; otherwise only the user name and password
        /// are set. The credentials reach the client only when the port is not int.MinValue.
        /// </summary>
        public Mensaje(string p_usuario, string p_password, string p_host, int p_puerto, bool p_ssl, string p_dominio)
        {
            if (p_dominio != null)
            {
                credencialesEnvio = new NetworkCredential(p_usuario, p_password, p_dominio);
            }
            else
            {
                credencialesEnvio = new NetworkCredential(p_usuario, p_password);
            }
            host = p_host;
            puerto = p_puerto;
            ssl = p_ssl;
            Notificacion = NotificacionEntrega.EntregaFallida;
        }

        /// <summary>
        /// Remitente must be set, because MailAddress rejects a null address. Disposing the
        /// MailMessage at the end also disposes its attachments and releases their files.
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
                // The body is always sent as HTML, so plain text needs its line breaks and special
                // characters written as HTML. CargarHtml can fill Texto this way.
                v_email.IsBodyHtml = true;

                // Any value outside these four members throws InvalidOperationException before a
                // connection is opened.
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

                // Likewise, an unmapped priority stops the send with InvalidOperationException.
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

                // The constructor's settings replace the configured ones; the parameterless
                // constructor (port int.MinValue) keeps them.
                using (SmtpClient v_smtp = new SmtpClient())
                {
                    if (puerto != int.MinValue)
                    {
                        v_smtp.Credentials = credencialesEnvio;
                        v_smtp.Port = puerto;
                        v_smtp.Host = host;
                        v_smtp.EnableSsl = ssl;
                    }
                    // Send blocks until the server accepts or rejects the message and throws
                    // SmtpException on failure; nothing here retries.
                    v_smtp.Send(v_email);
                }
            }
        }
    }
}
