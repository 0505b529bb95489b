/*
 * Contract for a method definition that reports its result and parameters and emits itself into a
 * TypeBuilder.
 */
using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd
{
    internal interface IMetodo
    {
        Type Resultado { get; }

        DefinicionParametroMetodo[] Parametros { get; }

        MethodBuilder Generar(TypeBuilder p_tipo);
    }
}
