/*
 * Draws a fixed bitmap as a non-focusable button. When clicked, it sets its host form's
 * DialogResult, which ends a modal form with that value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalrazo.Rf
{
	public class BotonSalir : Control, IButtonControl
	{
		public BotonSalir()
		{
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.Selectable, false);

			resultado = DialogResult.None;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Anchors the unscaled bitmap to the bottom-left corner. With Height 40 and a
			// 30-pixel-tall image, it is drawn from y = 10, and any part outside the control is
			// clipped.
			Point p = new Point(0, Height - Componentes.IU.BotonSalir.Height);
			e.Graphics.DrawImageUnscaledAndClipped(Componentes.IU.BotonSalir, new Rectangle(p, Componentes.IU.BotonSalir.Size));
		}

		protected override void OnClick(EventArgs e)
		{
			Form form = FindForm();
			if(form != null) form.DialogResult = resultado;
			base.OnClick(e);
		}

		#region DialogResult

		DialogResult resultado;

		[DefaultValue(DialogResult.None)]
		public DialogResult DialogResult
		{
			get { return resultado; }
			set
			{
				// Values outside the enum are ignored and the previous result is kept, with no
				// exception.
				if(Enum.IsDefined(typeof(DialogResult), value)) resultado = value;
			}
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
	}
}
