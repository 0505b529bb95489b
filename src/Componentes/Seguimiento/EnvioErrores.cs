/*
 * Reports unhandled errors, with recent trace output and an optional context object, either by
 * email or to a SOAP web service. ConfigurarEnvio reads the error_* application settings, installs
 * a bounded trace history and hooks the domain's unhandled-exception and exit events; until it
 * runs, IniciarEnvio does nothing. IniciarEnvio snapshots the history, then builds and sends the
 * report on a thread-pool thread and drops any failure. At process exit the code waits for the
 * pool to go idle so queued reports get time to finish.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using Dalrazo.Rf.Componentes.Email;
using Dalrazo.Rf.Componentes.Seguridad;

namespace Dalrazo.Rf.Componentes.Seguimiento
{
    public static class EnvioErrores
    {
        /// <summary>
        /// Null until ConfigurarEnvio configures sending; a non-null value is what enables reports.
        /// </summary>
        private static HistorialTrazas historial;
        /// <summary>
        /// One static value shared by all threads. It is read when the report is built on the pool
        /// thread, not when IniciarEnvio is called.
        /// </summary>
        private static Func<object> contexto;

        /// <summary>
        /// Queues the report and returns at once. The history snapshot is taken on the caller's
        /// thread because historial.Mensajes is evaluated as the work item's argument; settings and
        /// context are read later.
        /// </summary>
        public static void IniciarEnvio(Exception p_excepcion)
        {
            if (historial == null)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(
                p_argumentos =>
                {
                    // Every failure while building or sending is caught and dropped, so reporting
                    // never raises a new exception on the pool thread.
                    try
                    {
                        // DefaultIfEmpty is needed because Aggregate without a seed throws on an
                        // empty sequence. Trace lines a and b join as a, line feed, b.
                        string v_mensaje = ((string[])p_argumentos).DefaultIfEmpty("<sin mensajes>").Aggregate((a, b) => a + "\n" + b);
                        // GetExecutingAssembly returns this library's own assembly. When its
                        // product name is missing or empty, the entry assembly's simple name is
                        // used instead.
                        string v_modulo = ObtenerValorAtributo<AssemblyProductAttribute>(p_atributo => p_atributo.Product);
                        if (string.IsNullOrEmpty(v_modulo))
                        {
                            v_modulo = Assembly.GetEntryAssembly().GetName().Name;
                        }
                        
                        string v_excepcionTipo;
                        string v_excepcionTrazaPilaLlamadas;
                        string v_excepcionMensaje;
                        // A null exception, such as an unhandled object that is not an Exception,
                        // leaves the type, message and stack trace empty.
                        if (p_excepcion == null)
                        {
                            v_excepcionTrazaPilaLlamadas =
                            v_excepcionMensaje =
                            v_excepcionTipo = "";
                        }
                        else
                        {
                            v_excepcionTipo = p_excepcion.GetType().Name;
                            v_excepcionTrazaPilaLlamadas = p_excepcion.StackTrace ?? "";
                            v_excepcionMensaje = p_excepcion.Message;
                        }
                        string v_valorContextoMensaje;
                        if (contexto == null)
                        {
                            v_valorContextoMensaje = "";
                        }
                        else
                        {
                            object v_valorContexto = contexto();
                            if (v_valorContexto == null)
                            {
                                v_valorContextoMensaje = "";
                            }
                            else
                            {
                                // Each public property of the context becomes a Name: value line.
                                // For new { Id = 5, Modo = null }, this gives Id: 5 and Modo: on
                                // two lines, since Convert.ToString turns null into an empty
                                // string.
                                v_valorContextoMensaje =
                                    v_valorContexto
                                        .GetType()
                                        .GetProperties()
                                        .Select(p_propiedad => new { Nombre = p_propiedad.Name, Valor = Convert.ToString(p_propiedad.GetValue(v_valorContexto, null)) })
                                        .Select(p_propiedad => string.Format("{0}: {1}",
                                                                                p_propiedad.Nombre,
                                                                                p_propiedad.Valor))
                                        .DefaultIfEmpty("")
                                        .Aggregate((a, c) => a + "\n" + c);
                            }
                        }
                        // A non-empty error_url selects the web service; otherwise the report is
                        // emailed using the error_* SMTP settings.
                        string v_envioDestino = ConfigurationManager.AppSettings["error_url"];
                        if (string.IsNullOrEmpty(v_envioDestino))
                        {
                            // Envío por email:

                            string v_usuario = ConfigurationManager.AppSettings["error_usuario"];
                            string v_password = ConfigurationManager.AppSettings["error_password"];
                            string v_passwordDesencriptada = Criptografia.Desencriptar(v_usuario, v_password);
                            string v_host = ConfigurationManager.AppSettings["error_host"];
                            string v_puertoTexto = ConfigurationManager.AppSettings["error_puerto"];
                            string v_ssl = ConfigurationManager.AppSettings["error_ssl"];
                            string v_remitente = ConfigurationManager.AppSettings["error_remitente"];
                            string v_destinatarios = ConfigurationManager.AppSettings["error_destinatarios"];

                            int v_puerto;
                            // If error_puerto is not an integer, the email is silently skipped.
                            if (!int.TryParse(v_puertoTexto, out v_puerto))
                            {
                                return;
                            }
                            string v_asunto = string.Format("Error en {0}", v_modulo);

                            // Without error_destinatarios the report goes to the sender. A list of
                            // recipients is separated by semicolons.
                            if (string.IsNullOrEmpty(v_destinatarios))
                            {
                                v_destinatarios = v_remitente;
                            }

                            // SSL is enabled only when error_ssl is true or si, in any letter
                            // case.
                            Mensaje v_email = new Mensaje(v_usuario,
                                                            v_passwordDesencriptada,
                                                            v_host,
                                                            v_puerto,
                                                            string.Equals(v_ssl, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(v_ssl, "si", StringComparison.OrdinalIgnoreCase))
                            {
                               Asunto = v_asunto,
                               Remitente = v_remitente,
                               Destinatarios = v_destinatarios.Split(';')
                            };

                            // Only the email path encodes these fields, because its body is HTML;
                            // the web service receives the raw text.
                            v_excepcionTipo = HtmlEncode(v_excepcionTipo);
                            v_valorContextoMensaje = HtmlEncode(v_valorContextoMensaje);
                            v_excepcionTrazaPilaLlamadas = HtmlEncode(v_excepcionTrazaPilaLlamadas);
                            v_excepcionMensaje = HtmlEncode(v_excepcionMensaje);
                            v_mensaje = HtmlEncode(v_mensaje);

                            // Placeholders 0 to 4 take, in order, the exception type, message,
                            // context, stack trace and trace history. Any literal brace added to
                            // this template must be doubled for string.Format.
                            const string v_cuerpo = @"<!DOCTYPE html>
<html lang='en' xmlns='http://www.w3.org/1999/xhtml'>
<head>
    <meta charset='utf-8' />
    <title></title>
</head>
<body style='font-size:0.8em'>
    <span style='visibility:hidden'>Ooops, algo se ha roto!</span>
    <h3 style='font-family:Verdana'>Excepción <q>{0}</q> no controlada:</h3>
    <blockquote style='font-family:Verdana'>{1}</blockquote>

    <p>
        <h3 style='font-family:Verdana'><i>Contexto:</i></h3>
        <blockquote style='font-family:Verdana'>{2}</blockquote>
    </p>

    <p>
        <h3 style='font-family:Verdana'><i>Pila de llamadas:</i></h3>
        <blockquote style='font-family:Verdana'>{3}</blockquote>
    </p>

    <p>
        <h3 style='font-family:Verdana'><i>Traza:</i></h4>
        <blockquote><pre style='font-family:monospace;border-radius:5px;margin:5px 0;background-color:whitesmoke'><code>{4}</code></pre></blockquote>
    </p>
</body>
</html>";
                            v_email.CargarHtml(string.Format(v_cuerpo,
                                                            v_excepcionTipo,
                                                            v_excepcionMensaje,
                                                            v_valorContextoMensaje,
                                                            v_excepcionTrazaPilaLlamadas,
                                                            v_mensaje));
                            v_email.Enviar();
                        }
                        else
                        {
                            // Envío a UrlDestino:

                            using (Servicio v_servicio = new Servicio(v_envioDestino))
                            {
                                v_servicio.Informa(v_modulo, v_excepcionTipo, v_excepcionMensaje, v_valorContextoMensaje, v_excepcionTrazaPilaLlamadas, v_mensaje);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                },
                historial.Mensajes);
        }

        /// <summary>
        /// Adapter for UnhandledExceptionEventArgs.ExceptionObject; anything that is not an
        /// Exception is reported with empty exception fields.
        /// </summary>
        public static void IniciarEnvio(object p_excepcion)
        {
            IniciarEnvio(p_excepcion as Exception);
        }

        /// <summary>
        /// Turns line feeds into &lt;br&gt; and escapes &lt;, &gt;, double quote and &amp;. Each
        /// character above code 159 becomes a decimal reference, so é (233) becomes &amp;#233;.
        /// Other characters, carriage returns included, pass through unchanged, and null stays
        /// null.
        /// </summary>
        private static string HtmlEncode(string text)
        {
            if (text == null)
                return null;

            StringBuilder v_resultado = new StringBuilder(text.Length);
            int v_longitud = text.Length;
            for (int v_contador = 0; v_contador < v_longitud; v_contador++)
            {
                switch (text[v_contador])
                {
                    case '\n':
                        v_resultado.Append("<br>");
                        break;

                    case '<':
                        v_resultado.Append("&lt;");
                        break;

                    case '>':
                        v_resultado.Append("&gt;");
                        break;

                    case '"':
                        v_resultado.Append("&quot;");
                        break;

                    case '&':
                        v_resultado.Append("&amp;");
                        break;

                    default:
                        if (text[v_contador] > 159)
                        {
                            v_resultado.Append("&#");
                            v_resultado.Append(((int)text[v_contador]).ToString(CultureInfo.InvariantCulture));
                            v_resultado.Append(";");
                        }
                        else
                            v_resultado.Append(text[v_contador]);
                        break;
                }
            }
            return v_resultado.ToString();
        }

        /// <summary>
        /// Takes effect once, and only when error_url or error_usuario is set; later calls do
        /// nothing. error_numero_mensajes sets how many trace messages are kept, with 1000 when it
        /// is missing or not an integer.
        /// </summary>
        public static void ConfigurarEnvio()
        {
            if (historial == null && (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["error_url"]) || !string.IsNullOrEmpty(ConfigurationManager.AppSettings["error_usuario"])))
            {
                string v_cantidad = ConfigurationManager.AppSettings["error_numero_mensajes"];
                int v_numero;
                if (!string.IsNullOrEmpty(v_cantidad))
                {
                    if (!int.TryParse(v_cantidad, out v_numero))
                    {
                        v_numero = 1000;
                    }
                }
                else
                {
                    v_numero = 1000;
                }

                historial = new HistorialTrazas(v_numero);
                Trace.Listeners.Add(new ListenerConFormato(historial));
                // An unhandled exception on any thread of the domain starts a report, and
                // ProcessExit then waits for the pool.
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => IniciarEnvio(e.ExceptionObject);
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => EsperaThreadPool();
            }
        }

        public static void EstablecerContexto(object p_nuevo, Action p_accion)
        {
            EstablecerContexto(() => p_nuevo, p_accion);
        }

        /// <summary>
        /// Installs p_contexto while p_accion runs and restores the previous context in finally,
        /// even if p_accion throws. The field is static, so other threads see the temporary context
        /// meanwhile.
        /// </summary>
        public static void EstablecerContexto(Func<object> p_contexto, Action p_accion)
        {
            Func<object> v_anterior = EstablecerContexto(p_contexto);
            try
            {
                p_accion();
            }
            finally
            {
                EstablecerContexto(v_anterior);
            }
        }

        public static Func<object> EstablecerContexto(object p_nuevo)
        {
            return EstablecerContexto(() => p_nuevo);
        }

        /// <summary>
        /// Swaps the context and returns the previous one so the caller can restore it; null
        /// removes the context section.
        /// </summary>
        public static Func<object> EstablecerContexto(Func<object> p_contexto)
        {
            Func<object> v_anterior = contexto;
            contexto = p_contexto;
            return v_anterior;
        }

        /// <summary>
        /// Busy threads are the worker plus completion-port maxima minus the available ones. With
        /// maxima 1000 and 1000 and 999 and 1000 available, one thread is busy, so the pool is not
        /// idle. Any pool work counts, not only error reports.
        /// </summary>
        private static bool ThreadPoolOcioso()
        {
            int v_threadsDisponibles, v_completionPortsThreadsDisponibles;
            ThreadPool.GetAvailableThreads(out v_threadsDisponibles, out v_completionPortsThreadsDisponibles);
            int v_threadsMaximos, v_completionPortsThreadsMaximos;
            ThreadPool.GetMaxThreads(out v_threadsMaximos, out v_completionPortsThreadsMaximos);
            return
                (v_threadsMaximos
                    + v_completionPortsThreadsMaximos
                    - v_threadsDisponibles
                    - v_completionPortsThreadsDisponibles)
                    <= 0;
        }

        /// <summary>
        /// Polls every 100 ms and returns only once the pool is idle.
        /// </summary>
        private static void EsperaThreadPool()
        {
            do
            {
                Thread.Sleep(100);
            } while (!ThreadPoolOcioso());
        }

        private static string ObtenerValorAtributo<T>(Func<T, string> p_selector)
        {
            return
                Assembly
                    .GetExecutingAssembly()
                    .GetCustomAttributes(typeof(T), false)
                    .OfType<T>()
                    .Select(p_selector)
                    .SingleOrDefault();
        }

        [DebuggerStepThrough()]
        [DesignerCategory("code")]
        [WebServiceBinding(Name = "ErroresSoap12", Namespace = "http://www.dalrazo.es/")]
        internal class Servicio : SoapHttpClientProtocol
        {
            public Servicio(string p_url)
            {
                this.SoapVersion = SoapProtocolVersion.Soap12;
                this.Url = p_url;
            }

            [SoapDocumentMethod("http://www.dalrazo.es/Informa", RequestNamespace = "http://www.dalrazo.es/", ResponseNamespace = "http://www.dalrazo.es/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            public void Informa(string p_aplicacion, string p_tipoExcepcion, string p_mensajeError, string p_contexto, string p_pilaLlamadas, string p_traza)
            {
                // Invoke sends the arguments, in this order, as the wrapped Informa request and
                // waits for the response. The order must match the method's parameters.
                this.Invoke("Informa", new object[]
                    {
                        p_aplicacion,
                        p_tipoExcepcion,
                        p_mensajeError,
                        p_contexto,
                        p_pilaLlamadas,
                        p_traza
                    });
            }
        }
    }
}
