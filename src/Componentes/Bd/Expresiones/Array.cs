/*
 * Builds a one-dimensional T[] at run time from a list of expressions. Expresion.Array creates the
 * node, and Obtener emits IL that allocates the array, fills each slot in order and leaves the
 * array on the stack.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal static partial class Expresion
    {
        #region Métodos

        public static Array<T> Array<T>(params IExpresion[] p_valores)
        {
            Array<T> array;

            array = new Array<T>(p_valores);

            return array;
        }

        #endregion
    }

    class Array<T> : IExpresion
    {
        #region Variables

        /// <summary>
        /// Element expressions in slot order. Each must leave a value of type T on the stack,
        /// because Stelem stores with T as the element type.
        /// </summary>
        private IExpresion[] valores;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get { return typeof(T[]); }
        }

        #endregion

        #region Métodos

        public Array(params IExpresion[] p_valores)
        {
            this.valores = p_valores;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            LocalBuilder array;

            p_codigo.Emit(OpCodes.Ldc_I4, this.valores.Length);
            p_codigo.Emit(OpCodes.Newarr, typeof(T));
            // A new local holds the array so it can be reloaded for every store, since Stelem
            // consumes the array, index and value it is given. Each call to Obtener declares
            // another local.
            array = p_codigo.DeclareLocal(typeof(T[]));
            p_codigo.Emit(OpCodes.Stloc, array);
            {
                int indice;

                indice = 0;
                foreach(IExpresion valor in this.valores)
                {
                    p_codigo.Emit(OpCodes.Ldloc, array);
                    p_codigo.Emit(OpCodes.Ldc_I4, indice++);
                    valor.Obtener(p_codigo);
                    p_codigo.Emit(OpCodes.Stelem, typeof(T));
                }
            }
            // With no values the loop emits nothing, and this still yields an empty array of
            // length 0.
            p_codigo.Emit(OpCodes.Ldloc, array);
        }

        #endregion
    }
}
