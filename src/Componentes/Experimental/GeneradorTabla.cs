/*
 * Builds a TableLayoutPanel from a Tabla. It adds one style per declared column and row, then
 * places each cell through a visitor. A cell description is a chain of wrappers: CeldaContenido
 * creates the control for its item through FactoriaComponentes and passes the same visitor to the
 * cell it wraps, and CeldaEn adds that control at its column and row.
 */
using System.Windows.Forms;

namespace Dalrazo.Rf.Componentes.Experimental
{
    internal static class GeneradorTabla
    {
        private class Visitante : IVisitanteCelda
        {
            public TableLayoutPanel Tabla { get; private set; }

            public Visitante(TableLayoutPanel tabla)
            {
                this.Tabla = tabla;
            }

            public Control Componente { get; private set; }

            public void Visitar(CeldaEn celda)
            {
                // Componente stays null when no CeldaContenido wraps this position, so a bare
                // position places nothing.
                if (this.Componente != null)
                {
                    this.Tabla.Controls.Add(this.Componente);
                    this.Tabla.SetColumn(this.Componente, celda.Columna);
                    this.Tabla.SetRow(this.Componente, celda.Fila);
                }
            }

            public void Visitar(CeldaContenido celda)
            {
                // The control is built before the inner cell is visited, because CeldaEn reads it
                // from Componente. If two contents wrap one position, the inner one runs last and
                // its control is the one placed.
                this.Componente = FactoriaComponentes.Crear(celda.Contenido);

                celda.Celda.Aceptar(this);
            }
        }

        public static TableLayoutPanel Generar(Tabla item)
        {
            TableLayoutPanel tabla = new TableLayoutPanel();
            // Each table takes the space it is given (its cell, when nested) and gives automatic
            // rows and columns the size of its content.
            tabla.AutoSize = true;
            tabla.Dock = DockStyle.Fill;

            // The counts come from the array lengths, so Columnas and Filas must be set before
            // Generar.
            tabla.ColumnCount = item.Columnas.Length;
            tabla.RowCount = item.Filas.Length;

            for (int i = 0; i < item.Columnas.Length; i++)
            {
                Columna columna = item.Columnas[i];

                // For example, Porcentual(50) becomes a Percent style of 50, and Fija(80) becomes
                // an Absolute style of 80 pixels.
                switch (columna.Tamano)
                {
                    case Tamano.Automatico:
                        tabla.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                        break;

                    case Tamano.Fijo:
                        tabla.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, columna.Cantidad));
                        break;

                    case Tamano.Porcentual:
                        tabla.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, columna.Cantidad));
                        break;
                }
            }

            for (int i = 0; i < item.Filas.Length; i++)
            {
                Fila fila = item.Filas[i];

                switch (fila.Tamano)
                {
                    case Tamano.Automatico:
                        tabla.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                        break;

                    case Tamano.Fijo:
                        tabla.RowStyles.Add(new RowStyle(SizeType.Absolute, fila.Cantidad));
                        break;

                    case Tamano.Porcentual:
                        tabla.RowStyles.Add(new RowStyle(SizeType.Percent, fila.Cantidad));
                        break;
                }
            }

            for (int i = 0; i < item.Celdas.Length; i++)
            {
                // A new visitor for each cell, so one cell's control never carries over to the
                // next.
                Visitante visitor = new Visitante(tabla);
                item.Celdas[i].Aceptar(visitor);
            }

            return (tabla);
        }
    }
}
