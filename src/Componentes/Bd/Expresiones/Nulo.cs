/*
 * Pushes a null reference, typed as object.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class Nulo : IExpresion
    {
        #region Propiedades

        public Type Tipo
        {
            // The type is object, so the null can stand where any reference is expected.
            get { return typeof(object); }
        }

        #endregion Propiedades

        #region Métodos

        public void Obtener(ILGenerator p_codigo)
        {
            p_codigo.Emit(OpCodes.Ldnull);
        }

        #endregion Métodos
    }
}
