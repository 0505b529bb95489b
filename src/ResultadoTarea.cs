/*
 * Outcome of a task: finished or cancelled.
 */
namespace Dalrazo.Rf
{
    public enum ResultadoTarea
    {
        Terminado,
        Cancelado
    }
}
