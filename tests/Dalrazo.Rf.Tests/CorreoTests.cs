/*
 * Integration tests for sending mail through Mensaje and Adjunto, for EnvioErrores reporting an
 * error by mail or to the SOAP service, and for HistorialTrazas. Sent mail and SOAP calls end up
 * as files in folders, so each test takes a snapshot of the folder first and EsperarNuevo waits
 * for a file that was not there before. Error reports run in a separate application domain with a
 * generated configuration file, so each report reads its own settings and the domain is unloaded
 * afterwards.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Dalrazo.Rf.Componentes.Email;
using Dalrazo.Rf.Componentes.Seguimiento;
using Xunit;

namespace Dalrazo.Rf.Tests
{
    /// <summary>
    /// Needs the SMTP receiver (127.0.0.1:2525, user rf.avisos, password Clave.2026, messages in
    /// DALRAZO_BUZON) and the SOAP stand-in (127.0.0.1:8731, records in DALRAZO_REGISTRO) that
    /// tests/ejecutar.sh starts.
    /// </summary>
    public class CorreoTests
    {
        /// <summary>
        /// This is the SMTP receiver's password. Mensaje is given it directly, while the error
        /// report gets it only in encrypted form.
        /// </summary>
        private const string Clave = "Clave.2026";
        /// <summary>
        /// Messages are looked for in the "new" subfolder, where a Maildir folder receives
        /// delivered mail. If the variable is unset, the path is just "new".
        /// </summary>
        private static readonly string buzon = Path.Combine(Environment.GetEnvironmentVariable("DALRAZO_BUZON") ?? "", "new");
        /// <summary>
        /// The SOAP service writes one informa-N.xml file per call into this folder.
        /// </summary>
        private static readonly string registro = Environment.GetEnvironmentVariable("DALRAZO_REGISTRO") ?? "";

        /// <summary>The scheme Criptografia.Desencriptar documents: PBKDF2 key and IV, AES-256-CBC.</summary>
        private static string Cifrar(string p_usuario, string p_texto)
        {
            // A fresh random salt makes each encryption of the same password different.
            byte[] v_sal = new byte[16];
            new Random().NextBytes(v_sal);
            // PBKDF2 runs with 10000 iterations over the user name. Key and IV are drawn from the
            // same stream, key first, so they must be derived in this order to match.
            using (var v_derivacion = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(p_usuario), v_sal, 10000))
            using (var v_aes = Aes.Create())
            {
                v_aes.Key = v_derivacion.GetBytes(32);
                v_aes.IV = v_derivacion.GetBytes(16);
                byte[] v_claro = Encoding.UTF8.GetBytes(p_texto);
                byte[] v_cifrado = v_aes.CreateEncryptor().TransformFinalBlock(v_claro, 0, v_claro.Length);
                // The output is the 16 salt bytes followed by the ciphertext, in Base64, so a
                // reader can split off the salt again.
                return Convert.ToBase64String(v_sal.Concat(v_cifrado).ToArray());
            }
        }

        /// <summary>Reports an error from its own application domain, as a program does once.</summary>
        public class Informador : MarshalByRefObject
        {
            /// <summary>
            /// Because this type is MarshalByRefObject, the call runs inside the new domain. The
            /// Write and WriteLine pair gives one line in two parts, and the anonymous object
            /// becomes the Pale and Ubicacion context.
            /// </summary>
            public void Informar(string p_traza, string p_mensajeError)
            {
                EnvioErrores.ConfigurarEnvio();
                Trace.WriteLine(p_traza);
                Trace.Write("Moviendo ");
                Trace.WriteLine("a B-02");
                EnvioErrores.EstablecerContexto(new { Pale = 4, Ubicacion = "A-01" });
                EnvioErrores.IniciarEnvio(new InvalidOperationException(p_mensajeError));
            }
        }

        /// <summary>
        /// Runs the report in a new application domain whose configuration is the test's app.config
        /// plus the encrypted password and error_url; returns what arrived in p_carpeta.
        /// </summary>
        private static string InformarEnDominio(string p_url, string p_carpeta)
        {
            string v_ensamblado = typeof(CorreoTests).Assembly.Location;
            string v_configuracion = Path.GetTempFileName();
            // The two keys are inserted just before </appSettings>. If the copied config has no
            // such tag, Replace leaves it unchanged. An empty p_url sends the report by mail.
            File.WriteAllText(v_configuracion, File.ReadAllText(v_ensamblado + ".config").Replace("</appSettings>",
                string.Format("<add key='error_password' value='{0}' /><add key='error_url' value='{1}' /></appSettings>", Cifrar("rf.avisos", Clave), p_url)));
            // Keeping the test's ApplicationBase lets the domain load the same assemblies, and
            // ConfigurationFile points its configuration at the temporary file.
            var v_dominio = AppDomain.CreateDomain("informe", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(v_ensamblado), ConfigurationFile = v_configuracion });
            try
            {
                // The folder is listed before the report starts so EsperarNuevo can tell which
                // file is new.
                var v_antes = Directory.GetFiles(p_carpeta);
                var v_informador = (Informador)v_dominio.CreateInstanceAndUnwrap(typeof(Informador).Assembly.FullName, typeof(Informador).FullName);
                v_informador.Informar("Leyendo palé 4", "Ubicación <bloqueada>");
                return EsperarNuevo(p_carpeta, v_antes);
            }
            finally
            {
                // Unload runs before Delete, and both run in finally so a failed wait does not
                // leave the domain or the temporary file behind.
                AppDomain.Unload(v_dominio);
                File.Delete(v_configuracion);
            }
        }

        /// <summary>Waits for a file that was not in the folder before.</summary>
        private static string EsperarNuevo(string p_carpeta, string[] p_antes)
        {
            // It tries up to 200 times, 100 ms apart, about 20 seconds in all. Once a file appears
            // it waits another 200 ms before reading so the writer can finish, and it returns only
            // the first new file.
            for (int i = 0; i < 200; i++)
            {
                string v_nuevo = Directory.GetFiles(p_carpeta).Except(p_antes).FirstOrDefault();
                if (v_nuevo != null) { Thread.Sleep(200); return File.ReadAllText(v_nuevo); }
                Thread.Sleep(100);
            }
            throw new TimeoutException("Nothing arrived in " + p_carpeta);
        }

        /// <summary>The headers and the body of a single-part message, its body decoded.</summary>
        private static string Decodificar(string p_correo)
        {
            // This expects LF line endings with a blank line after the headers. Without one,
            // IndexOf gives -1 and Substring throws.
            int v_corte = p_correo.IndexOf("\n\n");
            string v_cabeceras = p_correo.Substring(0, v_corte);
            string v_cuerpo = p_correo.Substring(v_corte + 2);
            if (v_cabeceras.Contains("Content-Transfer-Encoding: base64"))
                v_cuerpo = Encoding.UTF8.GetString(Convert.FromBase64String(v_cuerpo));
            return v_cabeceras + "\n\n" + v_cuerpo;
        }

        [Fact]
        public void ElMensajeHtmlLlegaConSusDestinatariosYSuImagen()
        {
            // The space in the file name is there to be checked in the attachment Id, which should
            // end with "_logo_almacen".
            string v_imagen = Path.Combine(Path.GetTempPath(), "logo almacen.png");
            using (var v_bitmap = new Bitmap(4, 4)) v_bitmap.Save(v_imagen, System.Drawing.Imaging.ImageFormat.Png);
            var v_antes = Directory.GetFiles(buzon);

            var v_mensaje = new Mensaje("rf.avisos", Clave, "127.0.0.1", 2525)
            {
                Remitente = "rf@dalrazo.es",
                Destinatarios = new[] { "jefe@dalrazo.es", "turno@dalrazo.es" },
                DestinatariosCopia = new[] { "calidad@dalrazo.es" },
                Asunto = "Inventario cerrado"
            };
            // Only the local image should become an attachment referenced by cid:. The relative
            // x.gif and the https address stay as they are.
            v_mensaje.CargarHtml("<html><body><p>Cerrado</p><img src='" + v_imagen + "'><img src='x.gif'><img src='https://www.dalrazo.es/logo.png'></body></html>");
            v_mensaje.Enviar();

            string v_correo = EsperarNuevo(buzon, v_antes);
            Assert.Contains("Subject: Inventario cerrado", v_correo);
            Assert.Contains("To: jefe@dalrazo.es, turno@dalrazo.es", v_correo);
            Assert.Contains("Cc: calidad@dalrazo.es", v_correo);
            string v_id = v_mensaje.Adjuntos.Single().Id;
            Assert.EndsWith("_logo_almacen", v_id);
            Assert.Contains("<img src='cid:" + v_id + "'><img src='x.gif'><img src='https://www.dalrazo.es/logo.png'>", v_correo);
            Assert.Contains("image/png", v_correo);
            // The Id also appears in angle brackets, as a Content-ID value does.
            Assert.Contains("<" + v_id + ">", v_correo);
        }

        [Fact]
        public void UnAdjuntoSinTipoNiIdLlegaConSuContenido()
        {
            string v_fichero = Path.Combine(Path.GetTempPath(), "albaran.txt");
            File.WriteAllText(v_fichero, "Albarán 4471: 12 bultos");
            var v_antes = Directory.GetFiles(buzon);

            // Without arguments the message is sent through the configured mailSettings.
            new Mensaje
            {
                // This Mensaje has no constructor arguments, so server and credentials come from
                // mailSettings.
                Remitente = "rf@dalrazo.es",
                Destinatarios = new[] { "jefe@dalrazo.es" },
                Asunto = "Albarán",
                Texto = "<p>Adjunto el albarán</p>",
                Adjuntos = new[] { new Adjunto(v_fichero) }
            }.Enviar();

            string v_correo = EsperarNuevo(buzon, v_antes);
            // Line breaks are removed because the encoded body is split over several lines.
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(v_fichero)), v_correo.Replace("\n", ""));
            // An Adjunto with no Id produces no Content-ID header.
            Assert.DoesNotContain("Content-ID", v_correo);
        }

        [Fact]
        public void ElErrorSeInformaPorCorreoYAlServicio()
        {
            // The HTML body shows the escaped forms: < and > as entities, and ó and é as numeric
            // references.
            string v_correo = Decodificar(InformarEnDominio("", buzon));
            Assert.Contains("Subject: Error en Dalrazo.Rf", v_correo);
            Assert.Contains("To: sistemas@dalrazo.es, almacen@dalrazo.es", v_correo);
            Assert.Contains("Excepción <q>InvalidOperationException</q>", v_correo);
            Assert.Contains("Ubicaci&#243;n &lt;bloqueada&gt;", v_correo);
            Assert.Contains("Pale: 4<br>Ubicacion: A-01", v_correo);
            Assert.Contains(" - Leyendo pal&#233; 4", v_correo);

            // The second report goes to the SOAP service. The recorded file's elements become a
            // name-to-value dictionary.
            var v_campos = XElement.Parse(InformarEnDominio("http://127.0.0.1:8731/", registro)).Elements().ToDictionary(p => p.Name.LocalName, p => p.Value);
            Assert.Equal("Dalrazo.Rf", v_campos["p_aplicacion"]);
            Assert.Equal("InvalidOperationException", v_campos["p_tipoExcepcion"]);
            Assert.Equal("Ubicación <bloqueada>", v_campos["p_mensajeError"]);
            Assert.Equal("Pale: 4\nUbicacion: A-01", v_campos["p_contexto"]);
            // The exception is created but never thrown, so it has no stack trace to send.
            Assert.Equal("", v_campos["p_pilaLlamadas"]);
            Assert.Contains(" - Leyendo palé 4", v_campos["p_traza"]);
            // A line written in two parts is kept once, with its end.
            Assert.EndsWith(" - Moviendo \na B-02", v_campos["p_traza"]);
        }

        [Fact]
        public void ElHistorialGuardaSoloLosUltimosMensajes()
        {
            // Three writes with a capacity of 2 keep the last two, so "uno" is dropped. Here Write
            // and WriteLine each count as one entry.
            var v_historial = new HistorialTrazas(2);
            v_historial.WriteLine("uno");
            v_historial.Write("dos");
            v_historial.WriteLine("tres");
            Assert.Equal(new[] { "dos", "tres" }, v_historial.Mensajes);
        }
    }
}
