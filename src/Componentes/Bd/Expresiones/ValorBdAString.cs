/*
 * Turns a database value into a string, or into null when the value is DBNull or a null or empty
 * string. Otherwise the original value is returned as the string.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ValorBdAString : IExpresion
    {
        #region Variables

        private IExpresion valor;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get { return typeof(String); }
        }

        #endregion

        #region Métodos

        public ValorBdAString(IExpresion p_valor)
        {
            this.valor = p_valor;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            Label etiquetaNulo;
            Label etiquetaSalida;

            etiquetaNulo = p_codigo.DefineLabel();
            etiquetaSalida = p_codigo.DefineLabel();
            // First check: reference equality with DBNull.Value sends the value to the null
            // result.
            this.valor.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Ldsfld, typeof(DBNull).GetField("Value"));
            p_codigo.Emit(OpCodes.Ceq);
            p_codigo.Emit(OpCodes.Brtrue, etiquetaNulo);
            // Second check: the value is re-emitted and tested with String.IsNullOrEmpty. Example:
            // "" gives null, while "abc" passes through.
            this.valor.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Call, typeof(String).GetMethod("IsNullOrEmpty", new Type[] { typeof(string) }));
            p_codigo.Emit(OpCodes.Brtrue, etiquetaNulo);
            // Emitted a third time for the result, so the inner expression runs up to three times.
            this.valor.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Br, etiquetaSalida);
            p_codigo.MarkLabel(etiquetaNulo);
            p_codigo.Emit(OpCodes.Ldnull);
            p_codigo.MarkLabel(etiquetaSalida);
        }

        #endregion
    }
}
