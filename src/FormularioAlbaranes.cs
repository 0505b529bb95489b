using Dalrazo.Windows.Forms;
using System.Windows.Forms;

namespace Dalrazo.Rf
{
    /// <summary>
    /// Formulario de selección de albarán
    /// </summary>
    public partial class FormularioAlbaranes : FormularioBase
    {
        /// <summary>
        /// Albaranes
        /// </summary>
        private IAlbaranFormularioSeleccion[] albaranesPed;

        private FormularioAlbaranes(IAlbaranFormularioSeleccion[] albaranes, bool permitirNuevo, DialogResult resultadoNuevo)
            : base(null)
        {
            InitializeComponent();
            botonNuevo.Visible = permitirNuevo;
            // The caller decides which result "Nuevo" closes the dialog with.
            botonNuevo.DialogResult = resultadoNuevo;
            albaranBindingSource.DataSource = albaranes;
            albaranesPed = albaranes;
        }

        /// <summary>
        /// Selección de albaranes.
        /// </summary>
        /// <param name="albaranes">albaranes para ofrecer.</param>
        /// <param name="albaran">albaran seleccionado.</param>
        /// <returns>resultado de la selección.</returns>
        public static DialogResult Abrir(IAlbaranFormularioSeleccion[] albaranes, out IAlbaranFormularioSeleccion albaran)
        {
            return Abrir(true, albaranes, out albaran);
        }

        /// <summary>
        /// Selección de albaranes.
        /// </summary>
        /// <param name="permitirNuevo">Si se permite elegir nuevo.</param>
        /// <param name="albaranes">albaranes para ofrecer.</param>
        /// <param name="albaran">albaran seleccionado.</param>
        /// <returns>resultado de la selección.</returns>
        public static DialogResult Abrir(bool permitirNuevo, IAlbaranFormularioSeleccion[] albaranes, out IAlbaranFormularioSeleccion albaran)
        {
            // With Cancel as the "Nuevo" result, choosing Nuevo cannot be told apart from
            // cancelling.
            return Abrir(permitirNuevo, DialogResult.Cancel, albaranes, out albaran);
        }

        /// <summary>
        /// Selección de albaranes.
        /// </summary>
        /// <param name="permitirNuevo">Si se permite elegir nuevo.</param>
        /// <param name="resultadoNuevo">Resultado para elegir nuevo.</param>
        /// <param name="albaranes">albaranes para ofrecer.</param>
        /// <param name="albaran">albaran seleccionado.</param>
        /// <returns>resultado de la selección.</returns>
        public static DialogResult Abrir(bool permitirNuevo, DialogResult resultadoNuevo, IAlbaranFormularioSeleccion[] albaranes, out IAlbaranFormularioSeleccion albaran)
        {
            // Null is rejected before the form is created. An empty array is allowed.
            if (albaranes == null) throw new System.ArgumentNullException("albaranes");
            using (FormularioAlbaranes f = new FormularioAlbaranes(albaranes, permitirNuevo, resultadoNuevo))
            {
                DialogResult r = f.ShowDialog();
                // The selection is read only on OK. With an empty list, Current is null, so
                // albaran is null even on OK.
                if (r == DialogResult.OK)
                    albaran = (IAlbaranFormularioSeleccion)f.albaranBindingSource.Current;
                else
                    albaran = null;
                return r;
            }
        }

        private void tabla_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row, which is ignored. Setting DialogResult closes the
            // modal form with the double-clicked row as Current.
            if (e.RowIndex > -1)
                DialogResult = DialogResult.OK;
        }
    }
}
