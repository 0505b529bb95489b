using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    /// <summary>
    /// Creates new objects with Newobj, either through a Constructor whose builder is known or
    /// through a Type whose constructor is found by reflection. In both cases the arguments are
    /// pushed in order before Newobj consumes them.
    /// </summary>
    internal class ValorInstanciaConstructor : IExpresion
    {
        #region Variables

        private IExpresion[] parametros;
        private Constructor constructor;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get
            {
                // The created type comes from the Constructor's Resultado, not from the arguments.
                return this.constructor.Resultado;
            }
        }

        #endregion

        #region Métodos

        public ValorInstanciaConstructor(IExpresion[] p_parametros, Constructor p_constructor)
        {
            this.parametros = p_parametros;
            this.constructor = p_constructor;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            // The arguments must match the builder's parameter list in count and order, because
            // Newobj pops exactly that many values.
            foreach (IExpresion parametro in this.parametros)
                parametro.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Newobj, constructor.builder);
        }

        #endregion
    }

    /// <summary>
    /// Builds an instance of an existing Type, with the constructor resolved when the IL is emitted
    /// rather than when the node is created.
    /// </summary>
    internal class ValorInstanciaTipo : IExpresion
    {
        #region Variables

        private IExpresion[] parametros;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            get;
            private set;
        }

        #endregion

        #region Métodos

        public ValorInstanciaTipo(IExpresion[] p_parametros, Type p_tipo)
        {
            this.parametros = p_parametros;
            this.Tipo = p_tipo;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            Type[] tipos;
            ConstructorInfo constructor;

            // The arguments are pushed before the constructor is looked up; a null parameter array
            // pushes none.
            foreach (IExpresion parametro in this.parametros ?? new IExpresion[0])
                parametro.Obtener(p_codigo);
            // The constructor is chosen from each argument's static Tipo. Example: a single
            // ConstanteEntera selects a constructor taking one Int32.
            tipos = this.parametros == null ? Type.EmptyTypes : this.parametros.Select(p_valor => p_valor.Tipo).ToArray();
            // If no public constructor fits these types, GetConstructor returns null and the Emit
            // call that follows fails.
            constructor = this.Tipo.GetConstructor(tipos);
            p_codigo.Emit(OpCodes.Newobj, constructor);
        }

        #endregion
    }
}
