/*
 * Item describing a grid: sizing rules for its columns and rows, plus the cells that place content
 * at positions.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
    public class Tabla : IItem
    {
        public Columna[] Columnas { get; set; }

        public Fila[] Filas { get; set; }

        public ICelda[] Celdas { get; set; }

        public void Accept(IItemVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
