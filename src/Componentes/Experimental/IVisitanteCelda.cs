/*
 * Has Visitar overloads for CeldaEn and CeldaContenido; the compiler picks one from the argument's
 * static type.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
	public interface IVisitanteCelda
	{
		void Visitar(CeldaEn celda);
		void Visitar(CeldaContenido celda);
	}
}
