/*
 * Contract for method parameters used as expressions. It exposes the argument position, name and
 * passing direction, and being addressable it can push the value's address.
 */
using System;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal interface IParametro : IExpresion, IDireccionable
    {
        int Posicion { get; }

        String Nombre { get; }

        Direccion Direccion { get; }

        bool DeEntrada { get; }

        bool DeSalida { get; }

        bool DeEntradaSalida { get; }
    }
}
