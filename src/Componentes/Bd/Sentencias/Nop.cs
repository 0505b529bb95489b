/*
 * A statement that emits no IL, usable where a statement is required but nothing should happen.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Nop : ISentencia
    {
        public void Generar(ILGenerator p_codigo)
        {
        }
    }
}
