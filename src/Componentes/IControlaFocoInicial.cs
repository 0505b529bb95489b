/*
 * Contract for a control that sets its own initial focus and returns a boolean.
 */
using System.Windows.Forms;

namespace Dalrazo.Rf.Componentes
{
    public interface IControlaFocoInicial
    {
        bool PonerFoco();
    }
}
