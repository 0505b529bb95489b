/*
 * Shows a modal grid of clients and returns the one the user picks. Abrir builds the form over the
 * given array and shows it. When the dialog ends with OK, from the OK button or a double-click on
 * a row, it reads the binding source's current item.
 */
using System;

using System.Windows.Forms;

namespace Dalrazo.Rf
{
	public partial class FormularioSeleccionCliente : FormularioBase
	{
		private FormularioSeleccionCliente(IClienteFormularioSeleccion[] p_clientes)
			: base(null)
		{
			InitializeComponent();
			
			clienteBindingSource.DataSource = p_clientes;
		}

        #region Interface

		public static DialogResult Abrir<T>(T[] p_clientes, out T p_cliente) where T : class, IClienteFormularioSeleccion
		{
			if(p_clientes == null) throw new System.ArgumentNullException("p_clientes");

			using(FormularioSeleccionCliente form = new FormularioSeleccionCliente(p_clientes))
			{
				DialogResult result = form.ShowDialog();

				// Current is the selected row's item. The cast back to T holds because the list is
				// the caller's T array.
				if(result == DialogResult.OK) p_cliente = (T) form.clienteBindingSource.Current;
				else p_cliente = null;

				return result;
			}
		}

		public class Cliente : IClienteFormularioSeleccion
		{
			public int Codigo { get; private set; }
			public string Nombre { get; private set; }

			public Cliente(int p_codigo, string p_nombre)
			{
				this.Codigo = p_codigo;
				this.Nombre = p_nombre;
			}
		}

		#endregion

		#region Event Handlers

		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// Header cells have row index -1, so double-clicking a header does not close the form.
			if(e.RowIndex >= 0) DialogResult = DialogResult.OK;
		}

		#endregion
	}
}
