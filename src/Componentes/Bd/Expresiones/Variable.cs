/*
 * Expression for an IL local, built either around an existing LocalBuilder or lazily from a type.
 * The lazy form declares its local on its first Establecer. Until then Obtener throws
 * InvalidOperationException, so an assignment must be emitted before any read.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class Variable : IExpresion, IAsignable
    {
        private LocalBuilder builder;
        public Type Tipo { get; private set; }

        public Variable(Type p_tipo)
        {
            this.Tipo = p_tipo;
        }

        public Variable(LocalBuilder p_builder)
        {
            this.builder = p_builder;
            this.Tipo = p_builder.LocalType;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            if (builder == null) throw new InvalidOperationException();

            p_codigo.Emit(OpCodes.Ldloc, this.builder);
        }

        public void Establecer(IExpresion p_valor, ILGenerator p_codigo)
        {
            // The local is declared in the generator that first assigns it, so later reads must
            // use that same generator.
            if (this.builder == null) this.builder = p_codigo.DeclareLocal(this.Tipo);

            p_valor.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Stloc, this.builder);
        }
    }
}
