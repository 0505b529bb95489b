/*
 * Emits rethrow, which re-raises the caught exception and is valid only inside a catch handler.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Rethrow : ISentencia
    {
        public void Generar(ILGenerator p_codigo)
        {
            p_codigo.Emit(OpCodes.Rethrow);
        }
    }
}
