/*
 * Contract for expressions that report their type and emit IL pushing their value.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal interface IExpresion
    {
        Type Tipo { get; }

        void Obtener(ILGenerator p_codigo);
    }
}
