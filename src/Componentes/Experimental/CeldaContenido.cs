/*
 * Cell wrapper that adds the item to display to an inner cell. Visitors reach that inner cell, and
 * through it the position, via Celda.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
    public class CeldaContenido : ICelda
    {
        public ICelda Celda { get; private set; }

        public IItem Contenido { get; private set; }

        public CeldaContenido(ICelda celda, IItem contenido)
        {
            this.Celda = celda;
            this.Contenido = contenido;
        }

        public void Aceptar(IVisitanteCelda visitante)
        {
            visitante.Visitar(this);
        }
    }
}
