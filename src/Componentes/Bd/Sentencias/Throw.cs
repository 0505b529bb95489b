/*
 * Pushes the exception object given by the expression and raises it with the throw instruction.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Throw : ISentencia
    {
        private IExpresion excepcion;
 
        public Throw(IExpresion p_excepcion)
        {
            excepcion = p_excepcion;
        }
 
        public void Generar(ILGenerator p_codigo)
        {
            excepcion.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Throw);
        }
    }
}
