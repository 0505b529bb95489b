/*
 * Fluent helpers for describing cells. En places a cell at a column and row, and Contenido wraps a
 * cell with the item to show in it.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
    public static class Celda
    {
        public static ICelda En(int columna, int fila)
        {
            return (new CeldaEn(columna, fila));
        }

        public static ICelda Contenido(this ICelda celda, IItem contenido)
        {
            return (new CeldaContenido(celda, contenido));
        }
    }
}
