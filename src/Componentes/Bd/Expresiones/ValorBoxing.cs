/*
 * Boxes the result of a value-typed expression so it can be used as an object.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ValorBoxing : IExpresion
    {
        #region Variables

        private IExpresion enlace;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get { return typeof(object); }
        }

        #endregion

        #region Métodos

        public ValorBoxing(IExpresion p_enlace)
        {
            this.enlace = p_enlace;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            this.enlace.Obtener(p_codigo);
            // Box uses the inner expression's static type. For a reference type it leaves the
            // reference unchanged.
            p_codigo.Emit(OpCodes.Box, this.enlace.Tipo);
        }

        #endregion
    }
}
