/*
 * Flag values for message box buttons. Each is its own bit, so they combine with bitwise OR.
 */
using System;

namespace Dalrazo.Rf
{
    [Flags]
    public enum BotonCuadroMensaje
    {
        Aceptar = 0x1,
        Cancelar = 0x2,
        Si = 0x4,
        No = 0x8
    }
}
