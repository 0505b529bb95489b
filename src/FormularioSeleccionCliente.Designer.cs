namespace Dalrazo.Rf
{
	partial class FormularioSeleccionCliente
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormularioSeleccionCliente));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.tabla = new Dalrazo.Windows.Forms.Tabla();
			this.clienteBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.boton1 = new Dalrazo.Windows.Forms.Boton();
			this.columnaCodigo = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.columnaNombre = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.marco1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize) (this.tabla)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.clienteBindingSource)).BeginInit();
			this.SuspendLayout();
			//
			// marco1
			//
			this.marco1.Controls.Add(this.tabla);
			resources.ApplyResources(this.marco1, "marco1");
			this.marco1.Controls.SetChildIndex(this.tabla, 0);
			//
			// tabla
			//
			resources.ApplyResources(this.tabla, "tabla");
			this.tabla.AutoGenerateColumns = false;
			this.tabla.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tabla.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.tabla.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.tabla.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnaCodigo,
            this.columnaNombre});
			this.tabla.DataSource = this.clienteBindingSource;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int) (((byte) (234)))), ((int) (((byte) (234)))), ((int) (((byte) (223)))));
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Blue;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.tabla.DefaultCellStyle = dataGridViewCellStyle1;
			this.tabla.GridColor = System.Drawing.Color.LightGray;
			this.tabla.MultiSelect = false;
			this.tabla.Name = "tabla";
			this.tabla.RowHeadersVisible = false;
			this.tabla.RowTemplate.Height = 18;
			this.tabla.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.tabla.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.tabla.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			//
			// clienteBindingSource
			//
			this.clienteBindingSource.DataSource = typeof(Dalrazo.Rf.IClienteFormularioSeleccion);
			//
			// boton1
			//
			resources.ApplyResources(this.boton1, "boton1");
			this.boton1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.boton1.Name = "boton1";
			//
			// columnaCodigo
			//
			this.columnaCodigo.DataPropertyName = "Codigo";
			resources.ApplyResources(this.columnaCodigo, "columnaCodigo");
			this.columnaCodigo.Name = "columnaCodigo";
			this.columnaCodigo.ReadOnly = true;
			//
			// columnaNombre
			//
			this.columnaNombre.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.columnaNombre.DataPropertyName = "Nombre";
			resources.ApplyResources(this.columnaNombre, "columnaNombre");
			this.columnaNombre.Name = "columnaNombre";
			this.columnaNombre.ReadOnly = true;
			//
			// FormularioSeleccionCliente
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.boton1);
			this.Name = "FormularioSeleccionCliente";
			this.Controls.SetChildIndex(this.boton1, 0);
			this.Controls.SetChildIndex(this.marco1, 0);
			this.marco1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize) (this.tabla)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.clienteBindingSource)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private Dalrazo.Windows.Forms.Tabla tabla;
		private System.Windows.Forms.BindingSource clienteBindingSource;
		private Dalrazo.Windows.Forms.Boton boton1;
		private System.Windows.Forms.DataGridViewTextBoxColumn columnaCodigo;
		private System.Windows.Forms.DataGridViewTextBoxColumn columnaNombre;

	}
}
