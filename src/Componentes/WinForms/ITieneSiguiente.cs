/*
 * A single getter-only Siguiente property, through which an implementer returns a WinForms
 * Control.
 */
using System.Windows.Forms;

namespace Dalrazo.Rf.Componentes.WinForms
{
    public interface ITieneSiguiente
    {
        Control Siguiente { get; }
    }
}
