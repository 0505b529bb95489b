/*
 * Wraps a statement in an exception block; the catch handlers come from the wrapped statement
 * itself, so they close when EndExceptionBlock runs.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Try : ISentencia
    {
        private ISentencia cuerpo;
 
        public Try(ISentencia p_cuerpo)
        {
            cuerpo = p_cuerpo;
        }
 
        public void Generar(ILGenerator p_codigo)
        {
            p_codigo.BeginExceptionBlock();
            cuerpo.Generar(p_codigo);
            p_codigo.EndExceptionBlock();
        }
    }
}
