/*
 * Captures whatever value is on the IL stack into a new local of the given type, and lets later
 * code reload it. Inicializar must run exactly once, before any Obtener.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class Excepcion : IExpresion
    {        
        #region Variables

        /// <summary>
        /// Null until Inicializar declares the local. Both methods use it to enforce their call
        /// order.
        /// </summary>
        private LocalBuilder builder;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get;
            private set;
        }

        #endregion

        #region Métodos

        public Excepcion(Type p_tipo)
        {
            this.Tipo = p_tipo;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            // Reading before Inicializar has stored the value throws.
            if (this.builder == null)
                throw new InvalidOperationException();
            p_codigo.Emit(OpCodes.Ldloc, this.builder);
        }

        public Variable Inicializar(ILGenerator p_codigo)
        {
            Variable variable;

            // A second Inicializar would declare a second local, so it throws instead.
            if (this.builder != null)
                throw new InvalidOperationException();
            this.builder = p_codigo.DeclareLocal(this.Tipo);
            p_codigo.Emit(OpCodes.Stloc, this.builder);
            // The returned Variable wraps the same local, so it and this node read the same slot.
            variable = new Dalrazo.Rf.Componentes.Bd.Expresiones.Variable(this.builder);

            return variable;
        }

        #endregion
    }
}
