/*
 * A cell exposes Aceptar, which takes a visitor whose Visitar overloads cover CeldaEn and
 * CeldaContenido.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
	public interface ICelda
	{
		void Aceptar(IVisitanteCelda visitante);
	}
}
