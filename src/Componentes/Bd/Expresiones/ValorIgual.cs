/*
 * Compares two expressions with Ceq, producing an int that is 1 when they are equal and 0
 * otherwise.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ValorIgual : IExpresion
    {
        #region Variables

        private IExpresion primero;
        private IExpresion segundo;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get { return typeof(int); }
        }

        #endregion

        #region Métodos

        public ValorIgual(IExpresion p_primero, IExpresion p_segundo)
        {
            this.primero = p_primero;
            this.segundo = p_segundo;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            // The first operand is emitted before the second, so any side effects follow that
            // order.
            this.primero.Obtener(p_codigo);
            this.segundo.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Ceq);
        }

        #endregion
    }
}
