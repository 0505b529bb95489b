using Dalrazo.Datos;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Dalrazo.Rf
{
    /// <summary>
    /// Encapsula un cuadro de mensaje.
    /// </summary>
    public static class CuadroMensaje
    {
        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <returns>El botón pulsado.</returns>
        public static DialogResult Abrir(string mensaje)
        {
            return Abrir(mensaje, BotonCuadroMensaje.Aceptar);
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <param name="botones">Los botones a mostrar.</param>
        /// <returns>El botón pulsado.</returns>
        public static DialogResult Abrir(string mensaje, BotonCuadroMensaje botones)
        {
            return Abrir(mensaje, botones, IconoCuadroMensaje.Ninguno);
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <param name="botones">Los botones a mostrar.</param>
        /// <param name="icono">El icono a mostrar.</param>
        /// <returns>El botón pulsado.</returns>
        public static DialogResult Abrir(string mensaje, BotonCuadroMensaje botones, IconoCuadroMensaje icono)
        {
            // Newlines become '·' so each message stays on one trace line. A null message is
            // traced as empty text.
            Trace.WriteLine(string.Format("??? Mensaje: \"{0}\"", mensaje?.Replace(Environment.NewLine, "·").Replace('\n', '·')));
            using (FormularioCuadroMensaje form = new FormularioCuadroMensaje(System.Drawing.SystemFonts.MessageBoxFont, mensaje, botones, icono))
            {
                DialogResult r = form.ShowDialog();
                Trace.WriteLine(string.Format("??? Respuesta: {0}", r));
                return r;
            }
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <param name="botones">Array con el texto de los botones</param>
        /// <returns>El número de botón pulsado.</returns>
        public static int Abrir(string mensaje, params string[] botones)
        {
            return Abrir(mensaje, 1, botones);
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <param name="botonPredeterminado">Número de botón que estará seleccionado por defecto.</param>
        /// <param name="botones">Array con el texto de los botones</param>
        /// <returns>El número de botón pulsado.</returns>
        public static int Abrir(string mensaje, int botonPredeterminado, params string[] botones)
        {
            Trace.WriteLine(string.Format("??? Mensaje: \"{0}\"", mensaje?.Replace(Environment.NewLine, "·").Replace('\n', '·')));
            using (FormularioCuadroMensaje form = new FormularioCuadroMensaje(System.Drawing.SystemFonts.MessageBoxFont, mensaje, IconoCuadroMensaje.Ninguno, botones, botonPredeterminado))
            {
                form.ShowDialog();
                int r = form.NumeroBotonPulsado;
                // NumeroBotonPulsado is 1-based. The trace indexes the button text with r - 1.
                Trace.WriteLine(string.Format("??? Respuesta: ({0}) {1}", r, botones[r - 1]));
                return r;
            }
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="owner">Objeto que será propietario del cuadro de mensaje.</param>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <returns>El botón pulsado.</returns>
        public static DialogResult Abrir(IWin32Window owner, string mensaje)
        {
            return Abrir(owner, mensaje, BotonCuadroMensaje.Aceptar);
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="owner">Objeto que será propietario del cuadro de mensaje.</param>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <param name="botones">Los botones a mostrar.</param>
        /// <returns>El botón pulsado.</returns>
        public static DialogResult Abrir(IWin32Window owner, string mensaje, BotonCuadroMensaje botones)
        {
            return Abrir(owner, mensaje, botones, IconoCuadroMensaje.Ninguno);
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="owner">Objeto que será propietario del cuadro de mensaje.</param>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <param name="botones">Los botones a mostrar.</param>
        /// <param name="icono">El icono a mostrar.</param>
        /// <returns>El botón pulsado.</returns>
        public static DialogResult Abrir(IWin32Window owner, string mensaje, BotonCuadroMensaje botones, IconoCuadroMensaje icono)
        {
            Trace.WriteLine(string.Format("??? Mensaje: \"{0}\"", mensaje?.Replace(Environment.NewLine, "·").Replace('\n', '·')));
            System.Drawing.Font font;
            // A Form owner lends its own font, so the box matches the calling screen. Any other
            // window handle gets the system message-box font.
            if (owner is Form) font = ((Form)owner).Font;
            else font = System.Drawing.SystemFonts.MessageBoxFont;
            using (FormularioCuadroMensaje form = new FormularioCuadroMensaje(font, mensaje, botones, icono))
            {
                DialogResult r = form.ShowDialog(owner);
                Trace.WriteLine(string.Format("??? Respuesta: {0}", r));
                return r;
            }
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="owner">Objeto que será propietario del cuadro de mensaje.</param>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <param name="botones">Los botones a mostrar.</param>
        /// <returns>El botón pulsado.</returns>
        public static int Abrir(IWin32Window owner, string mensaje, params string[] botones)
        {
            return Abrir(owner, mensaje, 1, botones);
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="owner">Objeto que será propietario del cuadro de mensaje.</param>
        /// <param name="mensaje">Mensaje a mostrar.</param>
        /// <param name="botonPredeterminado">El botón que será pulsado por defecto.</param>
        /// <param name="botones">Array con el texto de los botones</param>
        /// <returns>El número de botón pulsado.</returns>
        public static int Abrir(IWin32Window owner, string mensaje, int botonPredeterminado, params string[] botones)
        {
            Trace.WriteLine(string.Format("??? Mensaje: \"{0}\"", mensaje?.Replace(Environment.NewLine, "·").Replace('\n', '·')));
            System.Drawing.Font font;
            if (owner is Form) font = ((Form)owner).Font;
            else font = System.Drawing.SystemFonts.MessageBoxFont;
            using (FormularioCuadroMensaje form = new FormularioCuadroMensaje(font, mensaje, IconoCuadroMensaje.Ninguno, botones, botonPredeterminado))
            {
                form.ShowDialog(owner);
                int r = form.NumeroBotonPulsado;
                Trace.WriteLine(string.Format("??? Respuesta: ({0}) {1}", r, botones[r - 1]));
                return r;
            }
        }

        /// <summary>
        /// Takes its buttons from a configured alert. The return value is the configured slot
        /// number, not the position on screen.
        /// </summary>
        private static int? Abrir(Alerta alerta)
        {
            if (alerta == null) throw new ArgumentNullException("alerta");
            string[] botones = new string[] { alerta.Boton1, alerta.Boton2, alerta.Boton3, alerta.Boton4, alerta.Boton5 };
            // BotonPredeterminado counts all five slots, but the dialog only receives the non-empty
            // buttons, so the empty slots before it are subtracted. Example: Boton1 null, Boton2
            // "Sí", Boton3 null, Boton4 "No", BotonPredeterminado 4: Take(3) holds 2 nulls, so the
            // default becomes 2, which is "No" in {"Sí", "No"}.
            int botonPredeterminado = alerta.BotonPredeterminado - botones.Take(alerta.BotonPredeterminado - 1).Count(b => string.IsNullOrEmpty(b));
            // Null and empty slots are dropped, as the public callers treat empty text as "no button".
            string[] botonesUtilizados = botones.Where(b => !string.IsNullOrEmpty(b)).ToArray();

            int resultado = Abrir(alerta.Texto, botonPredeterminado, botonesUtilizados);
            // Maps the dialog's 1-based position among the shown buttons back to the configured
            // slot number. In the example above, pressing "No" (position 2) returns 4. Callers
            // therefore always see slot numbers 1 to 5, whatever gaps the configuration has.
            resultado = botones.Select((b, i) => new { Numero = i + 1, Boton = b }).Where(b => !string.IsNullOrEmpty(b.Boton)).ElementAt(resultado - 1).Numero;
            return resultado;
        }

        private static int? Abrir(IWin32Window owner, Alerta alerta)
        {
            if (alerta == null) throw new ArgumentNullException("alerta");
            string[] botones = new string[] { alerta.Boton1, alerta.Boton2, alerta.Boton3, alerta.Boton4, alerta.Boton5 };
            // Same renumbering as the overload without owner: the default slot is shifted down by
            // the empty slots that precede it.
            int botonPredeterminado = alerta.BotonPredeterminado - botones.Take(alerta.BotonPredeterminado - 1).Count(b => string.IsNullOrEmpty(b));
            string[] botonesUtilizados = botones.Where(b => !string.IsNullOrEmpty(b)).ToArray();

            int resultado = Abrir(owner, alerta.Texto, botonPredeterminado, botonesUtilizados);
            // Translates the pressed position back to the configured slot number, as in the
            // overload without owner.
            resultado = botones.Select((b, i) => new { Numero = i + 1, Boton = b }).Where(b => !string.IsNullOrEmpty(b.Boton)).ElementAt(resultado - 1).Numero;
            return resultado;
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="p_formato">Pantalla de la cual se pide el mensaje</param>
        /// <param name="p_codigo">Código del mensaje</param>
        /// <param name="p_arg1">Parámetros para el mensaje</param>
        /// <param name="p_arg2">Parámetros para el mensaje</param>
        /// <param name="p_arg3">Parámetros para el mensaje</param>
        /// <param name="p_arg4">Parámetros para el mensaje</param>
        /// <param name="p_arg5">Parámetros para el mensaje</param>
        /// <param name="p_arg6">Parámetros para el mensaje</param>
        /// <param name="p_arg7">Parámetros para el mensaje</param>
        /// <param name="p_arg8">Parámetros para el mensaje</param>
        /// <param name="p_arg9">Parámetros para el mensaje</param>
        /// <param name="p_arg10">Parámetros para el mensaje</param>
        /// <returns></returns>
        public static int? Abrir(IContexto p_contexto, string p_formato, string p_codigo, object p_arg1 = null, object p_arg2 = null, object p_arg3 = null, object p_arg4 = null, object p_arg5 = null, object p_arg6 = null, object p_arg7 = null, object p_arg8 = null, object p_arg9 = null, object p_arg10 = null)
        {
            // Up to three lookups. While the alert has no button text, a fallback alert is shown.
            // Button 1 retries the lookup, and the alert is fetched again each time. Any other
            // button throws at once.
            int intentos = 3;
            while (intentos > 0)
            {
                Alerta alerta = UtilidadesContexto.ObtenerAlerta(p_contexto, p_formato, p_codigo, p_arg1, p_arg2, p_arg3, p_arg4, p_arg5, p_arg6, p_arg7, p_arg8, p_arg9, p_arg10);
                // An alert counts as missing when all five button texts are null or empty.
                if (string.IsNullOrEmpty(alerta.Boton1) && string.IsNullOrEmpty(alerta.Boton2) &&
                    string.IsNullOrEmpty(alerta.Boton3) && string.IsNullOrEmpty(alerta.Boton4) && string.IsNullOrEmpty(alerta.Boton5))
                {
                    // The fallback alert gets the requested screen and code as its message
                    // arguments, so it can say which alert is missing.
                    alerta = UtilidadesContexto.ObtenerAlerta(p_contexto, "*NET", "SIN_ALERTA", p_formato, p_codigo);
                    if (string.IsNullOrEmpty(alerta.Boton1) && string.IsNullOrEmpty(alerta.Boton2) &&
                        string.IsNullOrEmpty(alerta.Boton3) && string.IsNullOrEmpty(alerta.Boton4) && string.IsNullOrEmpty(alerta.Boton5))
                        alerta = Alerta.AlertaError(p_formato, p_codigo);
                    int? r = Abrir(alerta);
                    if (r.HasValue && r.Value == 1)
                        intentos -= 1;
                    else
                        throw new Exception(string.Format("Error general. No hay alerta '{0}' para la pantalla '{1}'", p_codigo, p_formato));
                }
                else
                    return Abrir(alerta);
            }
            // Reached only after button 1 was chosen on all three fallback prompts.
            throw new Exception(string.Format("Error general. No hay alerta '{0}' para la pantalla '{1}'", p_codigo, p_formato));
        }

        /// <summary>
        /// Abre un cuadro de mensaje.
        /// </summary>
        /// <param name="owner">Objeto que será propietario del cuadro de mensaje.</param>
        /// <param name="p_formato">Pantalla de la cual se pide el mensaje</param>
        /// <param name="p_codigo">Código del mensaje</param>
        /// <param name="p_arg1">Parámetros para el mensaje</param>
        /// <param name="p_arg2">Parámetros para el mensaje</param>
        /// <param name="p_arg3">Parámetros para el mensaje</param>
        /// <param name="p_arg4">Parámetros para el mensaje</param>
        /// <param name="p_arg5">Parámetros para el mensaje</param>
        /// <param name="p_arg6">Parámetros para el mensaje</param>
        /// <param name="p_arg7">Parámetros para el mensaje</param>
        /// <param name="p_arg8">Parámetros para el mensaje</param>
        /// <param name="p_arg9">Parámetros para el mensaje</param>
        /// <param name="p_arg10">Parámetros para el mensaje</param>
        /// <returns></returns>
        public static int? Abrir(IWin32Window owner, IContexto p_contexto, string p_formato, string p_codigo, object p_arg1 = null, object p_arg2 = null, object p_arg3 = null, object p_arg4 = null, object p_arg5 = null, object p_arg6 = null, object p_arg7 = null, object p_arg8 = null, object p_arg9 = null, object p_arg10 = null)
        {
            // Same retry rule as the overload without owner: three lookups, button 1 retries and
            // any other button throws.
            int intentos = 3;
            while (intentos > 0)
            {
                Alerta alerta = UtilidadesContexto.ObtenerAlerta(p_contexto, p_formato, p_codigo, p_arg1, p_arg2, p_arg3, p_arg4, p_arg5, p_arg6, p_arg7, p_arg8, p_arg9, p_arg10);
                // All five buttons null or empty means the alert is treated as not configured.
                if (string.IsNullOrEmpty(alerta.Boton1) && string.IsNullOrEmpty(alerta.Boton2) &&
                    string.IsNullOrEmpty(alerta.Boton3) && string.IsNullOrEmpty(alerta.Boton4) && string.IsNullOrEmpty(alerta.Boton5))
                {
                    alerta = UtilidadesContexto.ObtenerAlerta(p_contexto, "*NET", "SIN_ALERTA", p_formato, p_codigo);
                    if (string.IsNullOrEmpty(alerta.Boton1) && string.IsNullOrEmpty(alerta.Boton2) &&
                        string.IsNullOrEmpty(alerta.Boton3) && string.IsNullOrEmpty(alerta.Boton4) && string.IsNullOrEmpty(alerta.Boton5))
                        alerta = Alerta.AlertaError(p_formato, p_codigo);
                    int? r = Abrir(owner, alerta);
                    if (r.HasValue && r.Value == 1)
                        intentos -= 1;
                    else
                        throw new Exception(string.Format("Error general. No hay alerta '{0}' para la pantalla '{1}'", p_codigo, p_formato));
                }
                else
                    return Abrir(owner, alerta);
            }
            // Reached only after button 1 was chosen three times.
            throw new Exception(string.Format("Error general. No hay alerta '{0}' para la pantalla '{1}'", p_codigo, p_formato));
        }
    }
}
