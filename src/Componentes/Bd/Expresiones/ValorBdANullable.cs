/*
 * Turns a database value into a Nullable<T>: DBNull gives an empty nullable, and any other value
 * is converted with the supplied method and wrapped. Both paths leave exactly one Nullable<T> on
 * the stack.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ValorBdANullable<T> : IExpresion where T : struct
    {
        #region Variables

        private IExpresion valor;
        /// <summary>
        /// Must accept the inner value's type and return T, because its result feeds the
        /// Nullable&lt;T&gt;(T) constructor.
        /// </summary>
        private MethodInfo metodoConversion;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get { return typeof(Nullable<T>); }
        }

        #endregion

        #region Métodos

        public ValorBdANullable(IExpresion p_valor, MethodInfo p_metodoConversion)
        {
            this.valor = p_valor;
            this.metodoConversion = p_metodoConversion;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            Label etiquetaConversion;
            Label etiquetaSalida;
            LocalBuilder variable;

            this.valor.Obtener(p_codigo);
            etiquetaConversion = p_codigo.DefineLabel();
            etiquetaSalida = p_codigo.DefineLabel();
            // Ceq compares references, so only the DBNull.Value singleton takes the empty path.
            p_codigo.Emit(OpCodes.Ldsfld, typeof(DBNull).GetField("Value"));
            p_codigo.Emit(OpCodes.Ceq);
            // A value that is not DBNull jumps to the conversion path.
            p_codigo.Emit(OpCodes.Brfalse, etiquetaConversion);
            // Initobj on a fresh local produces a nullable with HasValue false, which is then
            // loaded as the result.
            variable = p_codigo.DeclareLocal(typeof(Nullable<T>));
            p_codigo.Emit(OpCodes.Ldloca, variable);
            p_codigo.Emit(OpCodes.Initobj, typeof(Nullable<T>));
            p_codigo.Emit(OpCodes.Ldloc, variable);
            p_codigo.Emit(OpCodes.Br, etiquetaSalida);
            p_codigo.MarkLabel(etiquetaConversion);
            // The inner expression's IL is emitted a second time, so on this path it runs twice at
            // run time.
            this.valor.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Call, this.metodoConversion);
            p_codigo.Emit(OpCodes.Newobj, typeof(Nullable<T>).GetConstructor(new Type[] { typeof(T) }));
            p_codigo.MarkLabel(etiquetaSalida);
        }

        #endregion
    }
}
