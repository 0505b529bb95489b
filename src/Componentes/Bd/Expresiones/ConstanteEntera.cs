/*
 * Pushes a fixed int onto the IL stack, using the shortest load opcode available for its value.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ConstanteEntera : IExpresion
    {
        #region Variables

        private int valor;

        #endregion

        #region Propiedades

        /// <summary>
        /// The type is int whatever the value, so ValorIgual and similar nodes can treat it as an
        /// int operand.
        /// </summary>
        public Type Tipo
        {
            get { return typeof(int); }
        }

        #endregion

        #region Métodos

        public ConstanteEntera(int p_valor)
        {
            this.valor = p_valor;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            // Values 0 through 8 have one-byte opcodes with the constant built in. Any other
            // value, negatives included, goes to the default case, which emits Ldc_I4 with a
            // 4-byte operand. Example: 5 emits Ldc_I4_5, while 42 emits Ldc_I4 followed by 42.
            switch (this.valor)
            {
                case 0:
                    p_codigo.Emit(OpCodes.Ldc_I4_0);
                    break;
                case 1:
                    p_codigo.Emit(OpCodes.Ldc_I4_1);
                    break;
                case 2:
                    p_codigo.Emit(OpCodes.Ldc_I4_2);
                    break;
                case 3:
                    p_codigo.Emit(OpCodes.Ldc_I4_3);
                    break;
                case 4:
                    p_codigo.Emit(OpCodes.Ldc_I4_4);
                    break;
                case 5:
                    p_codigo.Emit(OpCodes.Ldc_I4_5);
                    break;
                case 6:
                    p_codigo.Emit(OpCodes.Ldc_I4_6);
                    break;
                case 7:
                    p_codigo.Emit(OpCodes.Ldc_I4_7);
                    break;
                case 8:
                    p_codigo.Emit(OpCodes.Ldc_I4_8);
                    break;
                default:
                    p_codigo.Emit(OpCodes.Ldc_I4, this.valor);
                    break;
            }
        }

        #endregion
    }
}
