/*
 * Contract for a statement that emits its IL into a given generator.
 */
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal interface ISentencia
    {
        void Generar(ILGenerator p_codigo);
    }
}
