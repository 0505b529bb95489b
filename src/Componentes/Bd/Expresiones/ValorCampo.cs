/*
 * Reads, writes or takes the address of a field reached through a receiver that can supply an
 * address, so fields of value-type receivers are accessed in place.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ValorCampo : IExpresion, IAsignable, IDireccionable
    {
        #region Variables

        private IDireccionable enlace;
        private Campo campo;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get;
            private set;
        }

        #endregion

        #region Métodos

        public ValorCampo(IDireccionable p_enlace, Campo p_campo, Type p_tipo)
        {
            this.enlace = p_enlace;
            this.campo = p_campo;
            this.Tipo = p_tipo;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            this.enlace.ObtenerDireccion(p_codigo);
            // Ldfld reads through the address the receiver pushed, rather than through a copy of
            // it.
            p_codigo.Emit(OpCodes.Ldfld, this.campo.builder);
        }

        public void Establecer(IExpresion p_valor, ILGenerator p_codigo)
        {
            // The target address must be pushed before the value, the order Stfld expects.
            this.enlace.ObtenerDireccion(p_codigo);
            p_valor.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Stfld, this.campo.builder);
        }

        public void ObtenerDireccion(ILGenerator p_codigo)
        {
            // The receiver's value, not its address, is loaded here, and Ldflda then yields the
            // field's address for a further nested access.
            this.enlace.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Ldflda, this.campo.builder);
        }

        #endregion
    }
}
