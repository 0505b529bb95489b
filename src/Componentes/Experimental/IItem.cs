/*
 * An item exposes Accept, which takes a visitor whose Visit overloads cover Boton, Prompt and
 * Tabla.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
	public interface IItem
	{
		void Accept(IItemVisitor visitor);
	}
}
