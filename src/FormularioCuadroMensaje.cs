/*
 * Shows a borderless, topmost message box with a message, an optional icon area and up to four
 * buttons. One constructor takes a flag set of standard buttons and reports the choice through
 * DialogResult. The other takes caption strings and reports the choice through NumeroBotonPulsado,
 * a 1-based button number. Both constructors pick the font, fill the buttons, then grow or shrink
 * the form so the wrapped message fits. The show and hide blend animations and the focus handling
 * run around that, from the form's events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Dalrazo.Windows.Forms;

namespace Dalrazo.Rf
{
    internal class FormularioCuadroMensaje : Form
    {
        private Panel panel1;
        private Boton boton1;
        private Boton boton2;
        private FlowLayoutPanel flowLayoutPanel1;
        private Panel panel3;
        private Panel panel4;
        private Panel panel2;
        private Label etiquetaMensaje;
        private Panel panelIcono;
        private Boton boton4;
        private Boton boton3;

        private IContainer components = null;

        /// <summary>
        /// When Entorno.AjustarFuente is set, the message-box font is scaled by the smaller of
        /// width/240 and height/320. For a 480x800 screen that is min(2, 2.5) = 2, so a 9 pt font
        /// becomes 18 pt. The screen size comes from Entorno.Resolucion, or the primary monitor's
        /// maximized window size if that is null.
        /// </summary>
        public FormularioCuadroMensaje(Font fuentePadre,
            string mensaje, BotonCuadroMensaje botones, IconoCuadroMensaje icono)
        {
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);

            Font = SystemFonts.MessageBoxFont;

            if (Entorno.AjustarFuente)
            {
                var resolucion =
                    Entorno.Resolucion ??
                    SystemInformation.PrimaryMonitorMaximizedWindowSize;

                float dx = (float)resolucion.Width / 240;
                float dy = (float)resolucion.Height / 320;
                float razon = Math.Min(dx, dy);

                Font = new Font(Font.FontFamily, Font.Size * razon);
                // The scaled font is the form's own, so it goes with the form.
                Font fuenteAjustada = Font;
                Disposed += (sender, e) => fuenteAjustada.Dispose();
            }

            etiquetaMensaje.Text = mensaje;
            panelIcono.Visible = (icono != IconoCuadroMensaje.Ninguno);

            // Every button starts hidden so that only those given a role below end up visible.
            Boton[] botonesBoton = { boton1, boton2, boton3, boton4 };
            foreach (var boton in botonesBoton)
                boton.Visible = false;

            using (var g = CreateGraphics())
            {
                // Records which flags are already placed, so each requested button is used once.
                // Slots fill in the order Si, No, Aceptar, Cancelar. For Si|No, boton1 becomes
                // "Si", boton2 becomes "No", and boton3 and boton4 match no branch and stay
                // hidden.
                BotonCuadroMensaje flagBotones = 0;
                for (int i = 0; i < botonesBoton.Length; i++)
                {
                    var boton = botonesBoton[i];
                    if ((botones & BotonCuadroMensaje.Si) == BotonCuadroMensaje.Si &&
                        (flagBotones & BotonCuadroMensaje.Si) == 0)
                    {
                        boton.Text = "Si";
                        boton.Visible = true;
                        boton.DialogResult = DialogResult.Yes;
                        flagBotones |= BotonCuadroMensaje.Si;
                    }
                    else if ((botones & BotonCuadroMensaje.No) == BotonCuadroMensaje.No &&
                        (flagBotones & BotonCuadroMensaje.No) == 0)
                    {
                        boton.Text = "No";
                        boton.Visible = true;
                        boton.DialogResult = DialogResult.No;
                        flagBotones |= BotonCuadroMensaje.No;
                    }
                    else if ((botones & BotonCuadroMensaje.Aceptar) == BotonCuadroMensaje.Aceptar &&
                        (flagBotones & BotonCuadroMensaje.Aceptar) == 0)
                    {
                        boton.Text = "Aceptar";
                        boton.Visible = true;
                        boton.DialogResult = DialogResult.OK;
                        // Aceptar also becomes the form's AcceptButton, so Enter selects it;
                        // Cancelar below becomes CancelButton, so Esc selects it.
                        AcceptButton = boton;
                        flagBotones |= BotonCuadroMensaje.Aceptar;
                    }
                    else if ((botones & BotonCuadroMensaje.Cancelar) == BotonCuadroMensaje.Cancelar &&
                        (flagBotones & BotonCuadroMensaje.Cancelar) == 0)
                    {
                        boton.Text = "Cancelar";
                        boton.Visible = true;
                        boton.DialogResult = DialogResult.Cancel;
                        CancelButton = boton;
                        flagBotones |= BotonCuadroMensaje.Cancelar;
                    }

                    // Measures the caption wrapped at the form's width and adds 25 px of padding.
                    // This runs for hidden slots too, using whatever text they already hold.
                    var s = g.MeasureString(boton.Text, boton.Font, this.Width).ToSize();
                    boton.Width = s.Width + 25;
                }

                // Grow or shrink the form by however much the wrapped message is taller or shorter
                // than the label, laid out first so that its height is the one the scaled form gives.
                PerformLayout();
                int altura = g.MeasureString(mensaje, etiquetaMensaje.Font, etiquetaMensaje.Width).ToSize().Height;
                int difAltura = altura - etiquetaMensaje.Height;
                Height += difAltura;
            }
        }

        public FormularioCuadroMensaje(Font fuentePadre,
            string mensaje, IconoCuadroMensaje icono, string[] textoBotones, int botonPredeterminado)
        {
            InitializeComponent();
            // At most the first four captions are used, one per button slot.
            textoBotones = textoBotones.Take(4).ToArray();
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);

            Font = SystemFonts.MessageBoxFont;

            if (Entorno.AjustarFuente)
            {
                var resolucion =
                    Entorno.Resolucion ??
                    SystemInformation.PrimaryMonitorMaximizedWindowSize;

                float dx = (float)resolucion.Width / 240;
                float dy = (float)resolucion.Height / 320;
                float razon = Math.Min(dx, dy);

                Font = new Font(Font.FontFamily, Font.Size * razon);
                // The scaled font is the form's own, so it goes with the form.
                Font fuenteAjustada = Font;
                Disposed += (sender, e) => fuenteAjustada.Dispose();
            }

            etiquetaMensaje.Text = mensaje;
            panelIcono.Visible = (icono != IconoCuadroMensaje.Ninguno);

            Boton[] botonesBoton = { boton1, boton2, boton3, boton4 };
            foreach (var boton in botonesBoton)
                boton.Visible = false;

            // The default button is 1-based; a value outside 1–4 leaves Predeterminado null, so no
            // button is given focus.
            if (botonPredeterminado >= 1 && botonPredeterminado <= 4)
                Predeterminado = botonesBoton[botonPredeterminado - 1];

            // Splits the form width evenly after subtracting each button's horizontal margins,
            // using boton1's margins for all. With width 240, margins 3+3 and two captions: (240 −
            // 12) / 2 = 114 px per button.
            int anchoBoton = (Width - (boton1.Margin.Left + boton1.Margin.Right) * textoBotones.Length) / textoBotones.Length;

            using (var g = CreateGraphics())
            {
                for (int i = 0; i < textoBotones.Length; i++)
                {
                    var boton = botonesBoton[i];
                    boton.Text = textoBotones[i];
                    boton.Visible = true;
                    // Each handler is built with its own number, so a click records 1–4 for the
                    // slot that was pressed.
                    boton.Click += CrearEventoBoton(i + 1);
                    boton.Width = anchoBoton;
                }

                PerformLayout();
                int altura = g.MeasureString(mensaje, etiquetaMensaje.Font, etiquetaMensaje.Width).ToSize().Height;
                int difAltura = altura - etiquetaMensaje.Height;
                Height += difAltura;
            }
        }

        public Control Predeterminado { get; private set; }

        /// <summary>
        /// Stays 0 unless one of the caption buttons is clicked; the flag-based constructor never
        /// sets it.
        /// </summary>
        public int NumeroBotonPulsado { get; private set; }

        /// <summary>
        /// numeroBoton is a parameter, so each returned lambda keeps its own value rather than the
        /// loop variable.
        /// </summary>
        private EventHandler CrearEventoBoton(int numeroBoton)
        {
            return (sender, e) =>
            {
                NumeroBotonPulsado = numeroBoton;
                Close();
            };
        }

        /// <summary>
        /// The blend-in animation is skipped in Terminal Server sessions. After it,
        /// Invalidate(true) repaints the form and all child controls.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!SystemInformation.TerminalServerSession)
            {
                WinApi.AnimateWindow(Handle, 100, WinApi.AW_ACTIVATE | WinApi.AW_BLEND);
                Invalidate(true);
            }
        }

        /// <summary>
        /// The hide animation runs only when no closing handler has cancelled the close, and never
        /// in a Terminal Server session.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!SystemInformation.TerminalServerSession)
            {
                if (e.Cancel)
                    return;
                WinApi.AnimateWindow(Handle, 100, WinApi.AW_HIDE | WinApi.AW_BLEND);
            }
        }

        /// <summary>
        /// Lays a gradient over the dark background, from WhiteSmoke at alpha 100 to fully
        /// transparent along an 80° angle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Color c1 = Color.FromArgb(100, Color.WhiteSmoke);
            Color c2 = Color.Transparent;
            using (Brush gr_brush = new LinearGradientBrush(ClientRectangle, c1, c2, 80f))
            {
                e.Graphics.FillRectangle(gr_brush, ClientRectangle);
            }
        }

        /// <summary>
        /// Hooked to Load, Activated and VisibleChanged, so the default button gets focus back
        /// whenever the form shows or is reactivated.
        /// </summary>
        private void FormularioCuadroMensaje_Foco(object sender, EventArgs e)
        {
            if (Predeterminado != null)
                Predeterminado.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes and positions of the panels, label and buttons come from the form's resources. The
        /// colours and the control tree are set here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormularioCuadroMensaje));
            panel1 = new Panel();
            boton1 = new Boton();
            boton2 = new Boton();
            flowLayoutPanel1 = new FlowLayoutPanel();
            boton4 = new Boton();
            boton3 = new Boton();
            panel3 = new Panel();
            panel4 = new Panel();
            panel2 = new Panel();
            etiquetaMensaje = new Label();
            panelIcono = new Panel();
            flowLayoutPanel1.SuspendLayout();
            panel4.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();

            panel1.BackColor = Color.FromArgb(160, 190, 118);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";

            resources.ApplyResources(boton1, "boton1");
            boton1.Name = "boton1";

            resources.ApplyResources(boton2, "boton2");
            boton2.Name = "boton2";

            flowLayoutPanel1.BackColor = Color.FromArgb(234, 234, 223);
            flowLayoutPanel1.Controls.Add(boton4);
            flowLayoutPanel1.Controls.Add(boton3);
            flowLayoutPanel1.Controls.Add(boton2);
            flowLayoutPanel1.Controls.Add(boton1);
            resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
            flowLayoutPanel1.Name = "flowLayoutPanel1";

            resources.ApplyResources(boton4, "boton4");
            boton4.Name = "boton4";

            resources.ApplyResources(boton3, "boton3");
            boton3.Name = "boton3";

            panel3.BackColor = Color.FromArgb(160, 190, 118);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";

            panel4.Controls.Add(panel2);
            panel4.Controls.Add(panelIcono);
            resources.ApplyResources(panel4, "panel4");
            panel4.Name = "panel4";

            panel2.BackColor = Color.Transparent;
            panel2.Controls.Add(etiquetaMensaje);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";

            resources.ApplyResources(etiquetaMensaje, "etiquetaMensaje");
            etiquetaMensaje.ForeColor = Color.White;
            etiquetaMensaje.Name = "etiquetaMensaje";

            panelIcono.BackColor = Color.Transparent;
            resources.ApplyResources(panelIcono, "panelIcono");
            panelIcono.Name = "panelIcono";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(64, 64, 64);
            Controls.Add(panel4);
            Controls.Add(panel3);
            Controls.Add(flowLayoutPanel1);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FormularioCuadroMensaje";
            ShowInTaskbar = false;
            TopMost = true;
            Activated += FormularioCuadroMensaje_Foco;
            Load += FormularioCuadroMensaje_Foco;
            VisibleChanged += FormularioCuadroMensaje_Foco;
            flowLayoutPanel1.ResumeLayout(false);
            panel4.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
