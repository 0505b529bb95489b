/*
 * Innermost cell of a description, holding a column and a row. It carries no content itself and is
 * visited through Visitar(CeldaEn).
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
    public class CeldaEn : ICelda
    {
        public int Columna { get; private set; }

        public int Fila { get; private set; }

        public CeldaEn(int columna, int fila)
        {
            this.Columna = columna;
            this.Fila = fila;
        }

        public void Aceptar(IVisitanteCelda visitante)
        {
            visitante.Visitar(this);
        }
    }
}
