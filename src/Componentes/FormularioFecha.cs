/*
 * Modal date picker: a calendar panel, with a month combo and a year spinner kept in step with it.
 * Abrir builds the dialog with a start date and limits, shows it, and writes Fecha back to the ref
 * argument only on OK. Changing the month or year moves the calendar date, clamped to the limits.
 * The calendar's change event then updates the combo and spinner.
 */
namespace Dalrazo.Rf.Componentes
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Windows.Forms;

   /// <summary>
   /// Formulario para seleccionar fecha
   /// </summary>
   public class FormularioFecha : FormularioBase
   {
      #region Controles

      private Dalrazo.Windows.Forms.PanelCalendario calendario;
      private System.Windows.Forms.Panel panel2;
      private System.Windows.Forms.NumericUpDown textoAnyo;
      private System.Windows.Forms.ComboBox comboMeses;
      private Dalrazo.Windows.Forms.Boton botonAceptar;
      private System.ComponentModel.IContainer components = null;

      #endregion

      #region Constructor

      /// <summary>
      /// Constructor
      /// </summary>
      internal FormularioFecha()
         : base(null)
      {
         InitializeComponent();

         // MonthNames has 13 entries, and the last is empty for 12-month calendars. Dropping
         // blanks leaves combo index equal to month minus one.
         IEnumerable<string> mesesNoBlancos = from mes in Application.CurrentCulture.DateTimeFormat.MonthNames
                                              where !string.IsNullOrEmpty(mes)
                                              select mes;
         this.comboMeses.Items.AddRange(mesesNoBlancos.ToArray());
      }

      /// <summary>
      /// Constructor
      /// </summary>
      internal FormularioFecha(DateTime p_fecha, DateTime p_minimaFecha, DateTime p_maximaFecha)
         : this()
      {
         // this() runs first and fills the combo. Without it, the Fecha setter's SelectedIndex
         // would be out of range and throw ArgumentOutOfRangeException.
         this.Fecha = p_fecha;
         this.calendario.MinimaFecha = p_minimaFecha;
         this.calendario.MaximaFecha = p_maximaFecha;
      }

      #endregion

      public static DialogResult Abrir(ref DateTime p_fecha)
      {
         // Without explicit limits, the range covers all of DateTime with time parts dropped. The
         // using block disposes the dialog after ShowDialog.
         using (var dialogo = new FormularioFecha(p_fecha, DateTime.MinValue.Date, DateTime.MaxValue.Date))
         {
            DialogResult respuesta = dialogo.ShowDialog();
            if (respuesta == DialogResult.OK) p_fecha = dialogo.Fecha;
            return respuesta;
         }
      }

      public static DialogResult Abrir(ref DateTime p_fecha, DateTime p_minimaFecha, DateTime p_maximaFecha)
      {
         using (var dialogo = new FormularioFecha(p_fecha, p_minimaFecha, p_maximaFecha))
         {
            DialogResult respuesta = dialogo.ShowDialog();
            if (respuesta == DialogResult.OK) p_fecha = dialogo.Fecha;
            return respuesta;
         }
      }

      #region Handlers

      private void calendario_SelectedDateChanged(object sender, EventArgs e)
      {
         // Month 1..12 maps to combo index 0..11. If the index changes, its handler computes a
         // zero difference and reassigns the same date.
         int mesSeleccionado = calendario.SelectedDate.Month - 1;
         this.comboMeses.SelectedIndex = mesSeleccionado;
         this.textoAnyo.Value = calendario.SelectedDate.Year;
      }

      #endregion

      #region Propiedades

      /// <summary>
      /// Fecha seleccionada
      /// </summary>
      public DateTime Fecha
      {
         get
         {
            return calendario.SelectedDate;
         }
         set
         {
            this.calendario.SelectedDate = value;
            int mesSeleccionado = value.Month - 1;
            this.comboMeses.SelectedIndex = mesSeleccionado;
            this.textoAnyo.Value = value.Year;
         }
      }

      #endregion

      private void comboMeses_SelectedIndexChanged(object sender, EventArgs e)
      {
         DateTime fechaCalendario = calendario.SelectedDate;

         // Example: the calendar shows 30 April and May is picked (index 4). The difference is 4 -
         // 5 = -1, so AddMonths(1) gives 30 May. Because 30 was April's last day, the date is then
         // moved to the last day of May, 31 May.
         int diferenciaMeses = fechaCalendario.Month - (this.comboMeses.SelectedIndex + 1);

         var nuevaFecha = fechaCalendario.AddMonths(-diferenciaMeses);
         if (fechaCalendario.Day == Application.CurrentCulture.Calendar.GetDaysInMonth(fechaCalendario.Year, fechaCalendario.Month))
         {
            var primerDia = new DateTime(nuevaFecha.Year, nuevaFecha.Month, 1);
            nuevaFecha = primerDia.AddMonths(1).AddDays(-1);
         }

         // When the new date is out of range, the date goes to the limit, and Fecha brings the
         // month and the year along with it.
         if (nuevaFecha < calendario.MinimaFecha)
         {
            this.Fecha = calendario.MinimaFecha;
         }
         else if (nuevaFecha > calendario.MaximaFecha)
         {
            this.Fecha = calendario.MaximaFecha;
         }
         else
         {
            calendario.SelectedDate = nuevaFecha;
         }
      }

      private void textoAnyo_ValueChanged(object sender, EventArgs e)
      {
         DateTime fechaCalendario = calendario.SelectedDate;

         // Same last-day rule for years. Example: 28 February 2023 with the year set to 2024 gives
         // 28 February 2024 from AddYears, then 29 February because the start was the month's last
         // day.
         int diferenciaAnyos = fechaCalendario.Year - Convert.ToInt32(this.textoAnyo.Value);

         var nuevaFecha = fechaCalendario.AddYears(-diferenciaAnyos);
         if (fechaCalendario.Day == Application.CurrentCulture.Calendar.GetDaysInMonth(fechaCalendario.Year, fechaCalendario.Month))
         {
            var primerDia = new DateTime(nuevaFecha.Year, nuevaFecha.Month, 1);
            nuevaFecha = primerDia.AddMonths(1).AddDays(-1);
         }

         // When the new date is out of range, the date goes to the limit, and Fecha brings the
         // month and the year along with it.
         if (nuevaFecha < calendario.MinimaFecha)
         {
            this.Fecha = calendario.MinimaFecha;
         }
         else if (nuevaFecha > calendario.MaximaFecha)
         {
            this.Fecha = calendario.MaximaFecha;
         }
         else
         {
            calendario.SelectedDate = nuevaFecha;
         }
      }

      #region Dispose

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #endregion

      #region Código generado por el Diseñador de Windows Forms

      /// <summary>
      /// Handlers are attached after the initial SelectedDate and Value are set, so these designer
      /// assignments fire no handler. The spinner's 1..9999 range matches the years DateTime can
      /// hold.
      /// </summary>
      private void InitializeComponent()
      {

         this.components = new System.ComponentModel.Container();
         this.calendario = new Dalrazo.Windows.Forms.PanelCalendario(this.components);
         this.botonAceptar = new Dalrazo.Windows.Forms.Boton();
         this.panel2 = new System.Windows.Forms.Panel();
         this.textoAnyo = new System.Windows.Forms.NumericUpDown();
         this.comboMeses = new System.Windows.Forms.ComboBox();
         this.marco1.SuspendLayout();
         this.panel2.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.textoAnyo)).BeginInit();
         this.SuspendLayout();
         // 
         // marco1
         // 
         this.marco1.Controls.Add(this.panel2);
         this.marco1.Controls.Add(this.calendario);
         this.marco1.Text = "Seleccione fecha";
         this.marco1.Controls.SetChildIndex(this.calendario, 0);
         this.marco1.Controls.SetChildIndex(this.panel2, 0);
         // 
         // calendario
         // 
         this.calendario.Font = new System.Drawing.Font("Segoe UI", 9F);
         this.calendario.Location = new System.Drawing.Point(7, 88);
         this.calendario.Name = "calendario";
         this.calendario.SelectedDate = new System.DateTime(2016, 7, 22, 0, 0, 0, 0);
         this.calendario.Size = new System.Drawing.Size(216, 143);
         this.calendario.TabIndex = 2;
         this.calendario.SelectedDateChanged += new System.EventHandler(this.calendario_SelectedDateChanged);
         // 
         // botonAceptar
         // 
         this.botonAceptar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.botonAceptar.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.botonAceptar.Location = new System.Drawing.Point(161, 293);
         this.botonAceptar.Name = "botonAceptar";
         this.botonAceptar.Size = new System.Drawing.Size(75, 23);
         this.botonAceptar.TabIndex = 5;
         this.botonAceptar.Text = "Aceptar";
         // 
         // panel2
         // 
         this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(242)))), ((int)(((byte)(231)))));
         this.panel2.Controls.Add(this.textoAnyo);
         this.panel2.Controls.Add(this.comboMeses);
         this.panel2.Location = new System.Drawing.Point(7, 49);
         this.panel2.Name = "panel2";
         this.panel2.Size = new System.Drawing.Size(216, 33);
         this.panel2.TabIndex = 3;
         // 
         // textoAnyo
         // 
         this.textoAnyo.Location = new System.Drawing.Point(160, 7);
         this.textoAnyo.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
         this.textoAnyo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.textoAnyo.Name = "textoAnyo";
         this.textoAnyo.Size = new System.Drawing.Size(53, 20);
         this.textoAnyo.TabIndex = 1;
         this.textoAnyo.Value = new decimal(new int[] {
            1950,
            0,
            0,
            0});
         this.textoAnyo.ValueChanged += new System.EventHandler(this.textoAnyo_ValueChanged);
         // 
         // comboMeses
         // 
         this.comboMeses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.comboMeses.FormattingEnabled = true;
         this.comboMeses.Location = new System.Drawing.Point(3, 6);
         this.comboMeses.Name = "comboMeses";
         this.comboMeses.Size = new System.Drawing.Size(151, 21);
         this.comboMeses.TabIndex = 0;
         this.comboMeses.SelectedIndexChanged += new System.EventHandler(this.comboMeses_SelectedIndexChanged);
         // 
         // FormularioFechaAlbaran
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(240, 320);
         this.Controls.Add(this.botonAceptar);
         this.Name = "FormularioFechaAlbaran";
         this.Text = "Seleccione fecha";
         this.Controls.SetChildIndex(this.marco1, 0);
         this.Controls.SetChildIndex(this.botonAceptar, 0);
         this.marco1.ResumeLayout(false);
         this.panel2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.textoAnyo)).EndInit();
         this.ResumeLayout(false);

      }

      #endregion
   }
}
