/*
 * Contract for targets that emit IL storing another expression's value into them.
 */
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal interface IAsignable
    {
        void Establecer(IExpresion p_valor, ILGenerator p_codigo);
    }
}
