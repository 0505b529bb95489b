/*
 * Contract for receiving progress messages as text through Informar.
 */
namespace Dalrazo.Rf
{
    public interface IConNotificacionProgreso
    {
        void Informar(string mensaje);
    }
}
