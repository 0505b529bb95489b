/*
 * Emits a return, first pushing the value when one is given; a null value serves void methods.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Return : ISentencia
    {
        private IExpresion valor;
 
        public Return(IExpresion p_valor)
        {
            valor = p_valor;
        }
 
        public void Generar(ILGenerator p_codigo)
        {
            if (valor != null)
                valor.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Ret);
        }
    }
}
