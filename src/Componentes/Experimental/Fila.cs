/*
 * Sizing rule for one table row, like Columna. With the constructor private, the factories are the
 * only way to build one. Cantidad is pixels, a percentage, or 0 when the row is automatic.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
    public class Fila
    {
        public Tamano Tamano { get; private set; }

        public int Cantidad { get; private set; }

        private Fila()
        {
        }

        public static Fila Automatica()
        {
            return (new Fila() { Tamano = Tamano.Automatico });
        }

        public static Fila Fija(int pixeles)
        {
            return (new Fila() { Tamano = Tamano.Fijo, Cantidad = pixeles });
        }

        public static Fila Porcentual(int porcentaje)
        {
            return (new Fila() { Tamano = Tamano.Porcentual, Cantidad = porcentaje });
        }
    }
}
