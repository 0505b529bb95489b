/*
 * Read-only type, number, state and date of an order listed in a selection form.
 */
using System;

namespace Dalrazo.Rf
{
    public interface IPedidoFormularioSeleccion
    {
        string Tipo { get; }

        int Numero { get; }

        string Estado { get; }

        DateTime Fecha { get; }
    }
}
