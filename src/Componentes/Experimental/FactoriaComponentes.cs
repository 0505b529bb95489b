/*
 * Turns one item into a Windows Forms control by double dispatch. Crear hands a fresh Visitante to
 * the item, whose matching Visit overload builds the control and keeps it in Componente for Crear
 * to return. Tables go to GeneradorTabla, which calls back here for each cell, so nested tables
 * recurse.
 */
using Dalrazo.Windows.Forms;
using System.Windows.Forms;

namespace Dalrazo.Rf.Componentes.Experimental
{
    internal static class FactoriaComponentes
    {
        private class Visitante : IItemVisitor
        {
            public Control Componente { get; private set; }

            public void Visit(Boton item)
            {
                Dalrazo.Windows.Forms.Boton boton = new Dalrazo.Windows.Forms.Boton();
                boton.Text = item.Texto;
                // The click runs the item's action with a null argument.
                boton.Click += (sender, e) => item.Accion(null);
                Componente = boton;
            }

            public void Visit(Prompt item)
            {
                Label label = new Label();
                label.Text = item.Texto;
                Componente = label;
            }

            public void Visit(Tabla item)
            {
                TableLayoutPanel tabla = GeneradorTabla.Generar(item);
                Componente = tabla;
            }
        }

        public static Control Crear(IItem item)
        {
            Visitante visitor = new Visitante();

            item.Accept(visitor);

            return (visitor.Componente);
        }
    }
}
