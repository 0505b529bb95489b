/*
 * Item describing a button by its text and the action to run. It hands itself to a visitor through
 * Visit(Boton).
 */
using System;

namespace Dalrazo.Rf.Componentes.Experimental
{
    public class Boton : IItem
    {
        public String Texto { get; set; }

        public Action<object> Accion { get; set; }

        public void Accept(IItemVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
