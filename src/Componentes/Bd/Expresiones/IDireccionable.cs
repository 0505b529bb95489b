using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal interface IDireccionable : IExpresion
    {
        /// <summary>
        /// Proporciona la dirección del valor.
        /// </summary>
        /// <param name="p_codigo">Código que contiene la expresión.</param>
        void ObtenerDireccion(ILGenerator p_codigo);
    }
}
