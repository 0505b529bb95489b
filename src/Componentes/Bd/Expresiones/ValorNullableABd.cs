/*
 * Turns a Nullable<T> into an object for the database: DBNull.Value when it has no value,
 * otherwise the boxed T. It works on the nullable's address so its getters run on the struct in
 * place.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    class ValorNullableABd<T> : IExpresion where T : struct
    {
        #region Variables

        private IDireccionable valor;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get { return typeof(object); }
        }

        #endregion

        #region Métodos

        public ValorNullableABd(IDireccionable p_valor)
        {
            this.valor = p_valor;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            Label etiquetaNullable;
            Label etiquetaSalida;

            this.valor.ObtenerDireccion(p_codigo);
            etiquetaNullable = p_codigo.DefineLabel();
            etiquetaSalida = p_codigo.DefineLabel();
            // The address is duplicated so one copy feeds HasValue and the other stays for reading
            // Value.
            p_codigo.Emit(OpCodes.Dup);
            p_codigo.Emit(OpCodes.Call, typeof(Nullable<T>).GetProperty("HasValue").GetGetMethod());
            p_codigo.Emit(OpCodes.Brtrue_S, etiquetaNullable);
            // On the empty path the leftover address is discarded before DBNull.Value is pushed,
            // so both paths end with a single object.
            p_codigo.Emit(OpCodes.Pop);
            p_codigo.Emit(OpCodes.Ldsfld, typeof(DBNull).GetField("Value"));
            p_codigo.Emit(OpCodes.Br_S, etiquetaSalida);
            p_codigo.MarkLabel(etiquetaNullable);
            // Reached only when HasValue is true, so Value does not throw. The T it returns is
            // boxed to match the object type.
            p_codigo.Emit(OpCodes.Call, typeof(Nullable<T>).GetProperty("Value").GetGetMethod());
            p_codigo.Emit(OpCodes.Box, typeof(T));
            p_codigo.MarkLabel(etiquetaSalida);
        }

        #endregion
    }
}
