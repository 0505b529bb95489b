/*
 * Has one Visit overload per item type; each overload added here must be implemented by every
 * visitor.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
	public interface IItemVisitor
	{
		void Visit(Boton item);
		void Visit(Prompt item);
		void Visit(Tabla item);
	}
}
