/*
 * Paints a triangular corner button whose fill fades between BackColor and a highlight colour as
 * the mouse enters and leaves. An optional image sits near the triangle's incentre. The control's
 * Region is cut to the same triangle shape, and the background is produced by re-painting the
 * parent under the control. A WinForms timer steps a counter toward a target set by the mouse
 * handlers, and OnPaint reads that counter to pick the fill colour. Clicking sets the host form's
 * DialogResult.
 */
using System;

using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalrazo.Rf
{
	public class BotonSalirMenu : Control, IButtonControl
	{
		DialogResult dialogResult;

		public BotonSalirMenu()
		{
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.Selectable, false);

			dialogResult = DialogResult.None;

			resaltado = Color.Red;
		}

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(temporizador != null) temporizador.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Apariencia

		[DefaultValue(typeof(Color), "Red")]
		public Color ColorResaltado
		{
			get { return resaltado; }
			set
			{
				resaltado = value;
				Invalidate();
			}
		}

		public Image Imagen
		{
			get { return imagen; }
			set
			{
				imagen = value;
				Invalidate();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if(Parent != null)
			{
				// Paints the parent's background and foreground into this control's graphics,
				// shifted by -Left,-Top so the parent's pixels land under the control. The
				// container restores the transform afterwards.
				GraphicsContainer gc = e.Graphics.BeginContainer();
				e.Graphics.TranslateTransform(-Left, -Top);
				Rectangle clip = e.ClipRectangle;
				// The clip is moved into parent coordinates to match the shifted transform.
				clip.Offset(Left, Top);
				PaintEventArgs pe = new PaintEventArgs(e.Graphics, clip);
				InvokePaintBackground(Parent, pe);
				InvokePaint(Parent, pe);
				e.Graphics.EndContainer(gc);
			}
			else base.OnPaintBackground(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			Rectangle limites = ClientRectangle;

			using(Bitmap bitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				using(Graphics g = Graphics.FromImage(bitmap))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;

					using(GraphicsPath gp = triangulo(limites))
					{
						// Passes transicion/transiciones as the mix weight, e.g. 0.4 at step 4.
						// The cast to double keeps integer division from collapsing it to 0.
						Color color_aux = XceedColor.Mezclar(resaltado, (double) transicion / transiciones, BackColor);

						using(Brush b = new SolidBrush(color_aux))
						{
							g.FillPath(b, gp);
						}
					}
				}
				e.Graphics.DrawImageUnscaled(bitmap, 0, 0);
			}

			if(imagen != null)
			{
				// The three vertices are the top-left, top-right and bottom-left corners, the same
				// triangle that triangulo traces.
				Point puntoCentro = centro(new Point(limites.Left, limites.Top), new Point(limites.Right, limites.Top), new Point(limites.Left, limites.Bottom));
				// Moves the image's top-left corner up and left by a third of its size, so the
				// image's own centre lands a sixth of its size below and right of the incentre.
				puntoCentro.Offset(-imagen.Width / 3, -imagen.Height / 3);
				Rectangle imagenLimites = new Rectangle(puntoCentro, imagen.Size);
				e.Graphics.DrawImageUnscaled(imagen, imagenLimites);
			}
		}

		/// <summary>
		/// Incentre: each vertex is weighted by the length of the side opposite it. For a 30×30
		/// control with a=(0,0), b=(30,0), c=(0,30), the side lengths are 30, 42.43 and 30. Their
		/// sum is 102.43, giving x = y = 900/102.43 = 8.79, which truncates to (8,8).
		/// </summary>
		private Point centro(Point a, Point b, Point c)
		{
			double d_ab = distancia(a, b);
			double d_bc = distancia(b, c);
			double d_ca = distancia(c, a);
			double d_inv = 1 / (d_ab + d_bc + d_ca);
			int x = (int) ((d_bc * a.X + d_ca * b.X + d_ab * c.X) * d_inv);
			int y = (int) ((d_bc * a.Y + d_ca * b.Y + d_ab * c.Y) * d_inv);
			return new Point(x, y);
		}

		private double distancia(Point a, Point b)
		{
			float dx = a.X - b.X;
			float dy = a.Y - b.Y;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		private static System.Drawing.Drawing2D.GraphicsPath triangulo(Rectangle limites)
		{
			int izq = limites.Left;
			int der = limites.Right;
			int arr = limites.Top;
			int aba = limites.Bottom;
			// dim is 14 (√2·10 truncated). The straight edges stop 14 pixels from the top-left
			// corner, and the arc below rounds that corner.
			int dim = (int) (Math.Sqrt(2) * 10);

			GraphicsPath result = new GraphicsPath();
			try
			{
				result.AddLine(new Point(izq + dim, arr), new Point(der, arr));
				result.AddLine(result.GetLastPoint(), new Point(izq, aba));
				result.AddLine(result.GetLastPoint(), new Point(izq, arr + dim));
				// Quarter arc from 180° to 270° in the 20×20 box at the corner, running from the
				// left edge up to the top edge. The path joins it to the previous line's end.
				result.AddArc(izq, arr, 20, 20, 180, 90);
				result.CloseFigure();
			}
			catch
			{
				// The partly built path is disposed before rethrowing. On success the caller owns
				// the returned path and must dispose it.
				result.Dispose();
				throw;
			}
			return result;
		}

		#endregion

		#region Transiciones

		private void iniciarTemporizador()
		{
			temporizador = new Timer();
			temporizador.Interval = intervalo;
			temporizador.Tick += temporizador_Tick;
			temporizador.Start();
		}

		private void temporizador_Tick(object sender, EventArgs e)
		{
			// At 2 per 20 ms tick, a fade-in from 0 passes 2, 4, 6, 8, 10, 12. Only 12 exceeds
			// tope 10, so the sixth tick stops the timer, and terminarTemporizador clamps the
			// value back to 10.
			transicion += incremento;
			if(incremento > 0 && transicion > tope || incremento < 0 && transicion < tope) terminarTemporizador();
			Invalidate();
		}

		private void terminarTemporizador()
		{
			if(temporizador != null)
			{
				transicion = tope;
				temporizador.Stop();
				temporizador.Dispose();
				temporizador = null;
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			// In a remote desktop session the highlight is set straight to its end value and
			// repainted once, with no timer.
			if(SystemInformation.TerminalServerSession)
			{
				transicion = transiciones;
				Invalidate();
			}
			else
			{
				tope = transiciones;
				incremento = factorIncremento;
				// A running timer is reused and only its target and direction change. So leaving
				// during a fade-in reverses from the current step.
				if(temporizador == null) iniciarTemporizador();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if(SystemInformation.TerminalServerSession)
			{
				transicion = 0;
				Invalidate();
			}
			else
			{
				tope = 0;
				incremento = -factorIncremento;
				if(temporizador == null) iniciarTemporizador();
			}
		}

		#endregion

		#region DialogResult

		protected override void OnClick(EventArgs e)
		{
			// As BotonSalir does: the form, when there is one, closes with this button's result.
			Form form = FindForm();
			if(form != null) form.DialogResult = dialogResult;
			base.OnClick(e);
		}

		[DefaultValue(DialogResult.None)]
		public DialogResult DialogResult
		{
			get { return dialogResult; }
			set { dialogResult = value; }
		}

		#endregion

		#region IButtonControl Members

		public void PerformClick()
		{
			OnClick(EventArgs.Empty);
		}

		public void NotifyDefault(bool value)
		{

		}

		#endregion

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Each resize builds a new Region, so the old one is disposed first.
			if(Region != null) Region.Dispose();
			Rectangle limites = ClientRectangle;
			// Widens the rectangle by 1 on the left and top and by 4 on the right and bottom. For
			// a 40×40 client area, the region triangle spans (-1,-1) to (44,44), larger than the
			// painted triangle, so its anti-aliased edge stays inside.
			limites.Inflate(1, 1);
			limites.Width += 3;
			limites.Height += 3;
			using(GraphicsPath gp = triangulo(limites))
				Region = new Region(gp);
		}

		Timer temporizador;
		/// <summary>
		/// Current fade step, from 0 to transiciones. tope is the step the timer heads for, and
		/// incremento is the signed step size per tick.
		/// </summary>
		int transicion;
		int tope;
		int incremento;
		Color resaltado = Color.Red;
		Image imagen;

		const int transiciones = 10;
		const int factorIncremento = 2;
		const int intervalo = 20;
	}
}
