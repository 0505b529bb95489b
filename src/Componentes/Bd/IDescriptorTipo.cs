/*
 * Contract describing how one .NET type maps to database parameters: its literal format, the code
 * that initializes a parameter, and conversions between database and .NET values.
 */
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;
using System;

namespace Dalrazo.Rf.Componentes.Bd
{
    internal interface IDescriptorTipo
    {
        Type Tipo { get; }

        string FormatoLiteral { get; }

        ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable);

        IExpresion ComoValorNet(IExpresion p_valorBd);

        IExpresion ComoValorBd(IDireccionable p_valor);
    }
}
