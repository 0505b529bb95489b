/*
 * Expression for argument 0, of the given type. Both its value and its address emit ldarg.0,
 * because in an instance method argument 0 is already what a call on the instance needs.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class This : IDireccionable
    {
        public Type Tipo { get; private set;  }

        public This(Type p_tipo)
        {
            this.Tipo = p_tipo;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            p_codigo.Emit(OpCodes.Ldarg_0);
        }

        public void ObtenerDireccion(ILGenerator p_codigo)
        {
            p_codigo.Emit(OpCodes.Ldarg_0);
        }
    }
}
