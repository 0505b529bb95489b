/*
 * Sizing rule for one table column, built only through its factory methods because the constructor
 * is private. Cantidad is pixels for Fija, a percentage for Porcentual, and stays 0 for
 * Automatica.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
    public sealed class Columna
    {
        public Tamano Tamano { get; private set; }

        public int Cantidad { get; private set; }

        private Columna()
        {
        }

        public static Columna Automatica()
        {
            return (new Columna() { Tamano = Tamano.Automatico });
        }

        public static Columna Fija(int pixeles)
        {
            return (new Columna() { Tamano = Tamano.Fijo, Cantidad = pixeles });
        }

        public static Columna Porcentual(int porcentaje)
        {
            return (new Columna() { Tamano = Tamano.Porcentual, Cantidad = porcentaje });
        }
    }
}
