/*
 * Builds a FormularioDinamico from an item tree. Generar creates the form inside a Visitor, lets
 * the root item accept it, and returns the form. Every item kind is converted by
 * FactoriaComponentes and placed in the content panel, so nothing here fills the button panel.
 */
using System.Windows.Forms;

namespace Dalrazo.Rf.Componentes.Experimental
{    
    public static class GeneradorForm
    {
        private class Visitor : IItemVisitor
        {
            public FormularioDinamico Form { get; private set; }

            public Visitor(string titulo, System.Drawing.Image icono)
            {
                Form = new FormularioDinamico(titulo, icono);
            }

            public void Visit(Prompt item)
            {
                Control componente = FactoriaComponentes.Crear(item);
                Form.InsertarEnContenido(componente);
            }

            public void Visit(Boton item)
            {
                Control componente = FactoriaComponentes.Crear(item);
                Form.InsertarEnContenido(componente);
            }

            public void Visit(Tabla item)
            {
                Control componente = FactoriaComponentes.Crear(item);
                // The control must be inserted first, because the next step reads the panel as its
                // Parent. For example, a 224 by 246 client area with margins of 3 on each side
                // limits the table to 218 by 240.
                Form.InsertarEnContenido(componente);
                // The content panel flows its controls and sizes none, so it bounds the root table.
                componente.MaximumSize = componente.Parent.ClientSize - componente.Margin.Size;
            }
        }

        public static Form Generar(string titulo, System.Drawing.Image icono, IItem item)
        {
            Visitor visitor = new Visitor(titulo, icono);

            item.Accept(visitor);

            return (visitor.Form);
        }
    }
}
