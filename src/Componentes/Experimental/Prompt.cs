/*
 * Item that shows a line of text; FactoriaComponentes renders it as a Label.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
    public class Prompt : IItem
    {
        public string Texto { get; set; }

        public void Accept(IItemVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
