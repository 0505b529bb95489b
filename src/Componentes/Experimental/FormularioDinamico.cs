/*
 * Form with a content panel and a button panel that are filled at run time. Each inserted control
 * is added to its panel, and a handler on Disposed disposes it along with the form.
 */
using System.Drawing;

namespace Dalrazo.Rf.Componentes.Experimental
{
    public partial class FormularioDinamico : FormularioBase
    {
        public FormularioDinamico(string nombre, Image icono) : base(nombre, icono)
        {
            this.InitializeComponent();
        }

        public void InsertarEnContenido(System.Windows.Forms.Control control)
        {
            this.panelContenido.Controls.Add(control);
            this.Disposed += (sender, e) => control.Dispose();
        }

        public void InsertarEnBotones(System.Windows.Forms.Control control)
        {
            this.panelBotones.Controls.Add(control);
            this.Disposed += (sender, e) => control.Dispose();
        }
    }
}
