/*
 * Contract for a runnable task that reports progress through the InformarProgreso event.
 */
namespace Dalrazo.Rf
{
    public interface ITarea
    {
        void Ejecutar();

        event DelegadoInformarProgreso InformarProgreso;
    }
}
