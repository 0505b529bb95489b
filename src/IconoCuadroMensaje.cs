/*
 * Icon choice for a message box: none, or an exclamation mark.
 */
namespace Dalrazo.Rf
{
    public enum IconoCuadroMensaje
    {
        Ninguno,
        Exclamacion
    }
}
