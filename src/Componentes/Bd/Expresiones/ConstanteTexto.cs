/*
 * Expression for a fixed string. It has type string, and when the surrounding code is generated it
 * pushes its value onto the evaluation stack with ldstr.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ConstanteTexto : IExpresion
    {
        private String valor;

        public Type Tipo { get { return typeof(string); } }

        public ConstanteTexto(string p_valor)
        {
            this.valor = p_valor;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            p_codigo.Emit(OpCodes.Ldstr, this.valor);
        }
    }
}
