/*
 * Read-only type, number, state and date of an albarán listed in a selection form.
 */
using System;

namespace Dalrazo.Rf
{
    public interface IAlbaranFormularioSeleccion
    {
        string Tipo { get; }

        int Numero { get; }

        string Estado { get; }

        DateTime Fecha { get; }
    }
}
