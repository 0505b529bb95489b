/*
 * Runs an ITarea on a BackgroundWorker while a modal, borderless form shows a spinning circle and
 * the task's latest progress text. Ejecutar is the entry point: it starts the worker, shows the
 * dialog and returns true only when the task finishes without error or cancellation. Progress
 * events raised by the task go through ReportProgress, so the label is updated on the UI thread,
 * and each new text resizes the form to fit. When the worker ends, its completion handler sets
 * DialogResult, which closes the dialog. A stored exception is then rethrown to the caller.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using Dalrazo.Windows.Forms;

namespace Dalrazo.Rf
{
	internal class FormularioProgreso : System.Windows.Forms.Form
	{
		private ITarea tarea;

		private Exception error;

		private System.ComponentModel.BackgroundWorker backgroundWorker1;
		private TableLayoutPanel tableLayoutPanel1;
		private Panel panel1;
		private Panel panelBotonCancelar;
		private Boton botonCancelar;
		private MRG.Controls.UI.LoadingCircle loadingCircle1;
		private Panel panel3;
		private Label etiquetaProgreso;

		private System.ComponentModel.IContainer components = null;

		public FormularioProgreso()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The spinner's radii, spoke thickness and spoke count are scaled by the same factor as
		/// the font, truncated to int; at a factor of 1.5, the 24 spokes become 36.
		/// </summary>
		public FormularioProgreso(ITarea tarea) : this()
		{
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

                loadingCircle1.OuterCircleRadius = (int)(loadingCircle1.OuterCircleRadius * razon);
                loadingCircle1.InnerCircleRadius = (int)(loadingCircle1.InnerCircleRadius * razon);
                loadingCircle1.SpokeThickness = (int)(loadingCircle1.SpokeThickness * razon);
                loadingCircle1.NumberSpoke = (int)(loadingCircle1.NumberSpoke * razon);
            }

            this.tarea = tarea;
			this.tarea.InformarProgreso += tarea_InformarProgreso;
		}

		void tarea_InformarProgreso(object sender, ArgumentosInformarProgreso e)
		{
			// The percentage goes to ReportProgress, which requires 0–100; the whole argument
			// object rides along as UserState for the label.
			backgroundWorker1.ReportProgress(e.PorcentajeProgreso, e);
		}

		public static bool Ejecutar(ITarea tarea, bool permitirCancelar)
		{
			using (var f = new FormularioProgreso(tarea))
			{
				// Without cancelling, the button panel is hidden and its height removed from the
				// form.
				if (!permitirCancelar)
				{
					f.panelBotonCancelar.Visible = false;
					f.Height -= f.panelBotonCancelar.Height;
				}

				f.backgroundWorker1.RunWorkerAsync();

				f.loadingCircle1.Active = true;
				DialogResult res = f.ShowDialog();
				f.loadingCircle1.Active = false;

				// A worker exception is rethrown on the caller's thread only after the dialog has
				// closed and the spinner has stopped.
				if (f.error != null)
					throw f.error;

				return (res == DialogResult.OK);
			}
		}

		private void botonCancelar_Click(object sender, EventArgs e)
		{
			// Abort closes the dialog at once and makes Ejecutar return false; CancelAsync only
			// raises the worker's cancellation request.
			backgroundWorker1.CancelAsync();
			DialogResult = DialogResult.Abort;
		}

		private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				error = e.Error;
				DialogResult = DialogResult.Cancel;
			}
			else if (e.Cancelled)
				DialogResult = DialogResult.Cancel;
			else
				DialogResult = DialogResult.OK;
		}

		private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var cr = System.Diagnostics.Stopwatch.StartNew();

			tarea.Ejecutar();

			cr.Stop();
			// Keeps the dialog up for at least about 500 ms. A 120 ms task sleeps 380 ms; a 700 ms
			// task sleeps the 1 ms floor.
			Thread.Sleep((int)Math.Max(500 - cr.ElapsedMilliseconds, 1));
		}

		private void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			ArgumentosInformarProgreso args =
				(ArgumentosInformarProgreso)e.UserState;
			etiquetaProgreso.Text = args.Descripcion;
		}

		private void etiquetaProgreso_TextChanged(object sender, EventArgs e)
		{
			string desc = etiquetaProgreso.Text;

			using (var g = CreateGraphics())
			{
				// The height change is clamped by the form's MinimumSize (103) and MaximumSize
				// (163).
				int altura = g.MeasureString(desc, etiquetaProgreso.Font, etiquetaProgreso.Width).ToSize().Height;
				int difAltura = altura - etiquetaProgreso.Height;
				Height += difAltura;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			tableLayoutPanel1 = new TableLayoutPanel();
			panel1 = new Panel();
			panelBotonCancelar = new Panel();
			botonCancelar = new Boton();
			loadingCircle1 = new MRG.Controls.UI.LoadingCircle();
			panel3 = new Panel();
			etiquetaProgreso = new Label();
			tableLayoutPanel1.SuspendLayout();
			panelBotonCancelar.SuspendLayout();
			SuspendLayout();

			backgroundWorker1.WorkerReportsProgress = true;
			backgroundWorker1.WorkerSupportsCancellation = true;
			backgroundWorker1.DoWork += backgroundWorker1_DoWork;
			backgroundWorker1.ProgressChanged += backgroundWorker1_ProgressChanged;
			backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;

			tableLayoutPanel1.ColumnCount = 1;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.Controls.Add(panel1, 0, 4);
			tableLayoutPanel1.Controls.Add(panelBotonCancelar, 0, 3);
			tableLayoutPanel1.Controls.Add(loadingCircle1, 0, 2);
			tableLayoutPanel1.Controls.Add(panel3, 0, 0);
			tableLayoutPanel1.Controls.Add(etiquetaProgreso, 0, 1);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Margin = new Padding(0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 5;
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.Size = new Size(163, 109);
			tableLayoutPanel1.TabIndex = 9;

			panel1.BackColor = Color.FromArgb(160, 190, 118);
			panel1.Dock = DockStyle.Bottom;
			panel1.Location = new Point(0, 106);
			panel1.Margin = new Padding(0);
			panel1.Name = "panel1";
			panel1.Size = new Size(163, 3);
			panel1.TabIndex = 12;

			panelBotonCancelar.BackColor = Color.FromArgb(234, 234, 223);
			panelBotonCancelar.Controls.Add(botonCancelar);
			panelBotonCancelar.Dock = DockStyle.Fill;
			panelBotonCancelar.Location = new Point(0, 73);
			panelBotonCancelar.Margin = new Padding(0);
			panelBotonCancelar.Name = "panelBotonCancelar";
			panelBotonCancelar.Size = new Size(163, 33);
			panelBotonCancelar.TabIndex = 11;

			botonCancelar.Location = new Point(44, 5);
			botonCancelar.Name = "botonCancelar";
			botonCancelar.Size = new Size(75, 23);
			botonCancelar.TabIndex = 0;
			botonCancelar.Text = "Cancelar";
			botonCancelar.Click += botonCancelar_Click;

			loadingCircle1.Active = false;
			loadingCircle1.Color = Color.FromArgb(160, 190, 118);
			loadingCircle1.Dock = DockStyle.Fill;
			loadingCircle1.InnerCircleRadius = 9;
			loadingCircle1.Location = new Point(3, 32);
			loadingCircle1.Name = "loadingCircle1";
			loadingCircle1.NumberSpoke = 24;
			loadingCircle1.OuterCircleRadius = 8;
			loadingCircle1.RotationSpeed = 100;
			loadingCircle1.Size = new Size(157, 38);
			loadingCircle1.SpokeThickness = 4;
			loadingCircle1.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.IE7;
			loadingCircle1.TabIndex = 10;
			loadingCircle1.Text = "loadingCircle1";

			panel3.BackColor = Color.FromArgb(160, 190, 118);
			panel3.Dock = DockStyle.Top;
			panel3.Location = new Point(0, 0);
			panel3.Margin = new Padding(0);
			panel3.Name = "panel3";
			panel3.Size = new Size(163, 6);
			panel3.TabIndex = 7;

			etiquetaProgreso.Dock = DockStyle.Fill;
			etiquetaProgreso.ForeColor = Color.White;
			etiquetaProgreso.Location = new Point(5, 11);
			etiquetaProgreso.Margin = new Padding(5);
			etiquetaProgreso.Name = "etiquetaProgreso";
			etiquetaProgreso.Size = new Size(153, 13);
			etiquetaProgreso.TabIndex = 9;
			etiquetaProgreso.TextAlign = ContentAlignment.MiddleCenter;
			etiquetaProgreso.TextChanged += etiquetaProgreso_TextChanged;

			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.FromArgb(64, 64, 64);
			ClientSize = new Size(163, 109);
			Controls.Add(tableLayoutPanel1);
			FormBorderStyle = FormBorderStyle.None;
			MaximumSize = new Size(163, 163);
			MinimumSize = new Size(163, 103);
			Name = "FormularioProgreso";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "FormularioProgreso";
			tableLayoutPanel1.ResumeLayout(false);
			panelBotonCancelar.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
