/*
 * Entry point of a module, run with a connector, a display name, an icon, a company and an untyped
 * context.
 */
using Dalrazo.Datos;
using Dalrazo.Datos.Entidades;
using System.Drawing;

namespace Dalrazo.Rf
{
    public interface IModulo
    {
        void Ejecutar(IConector conector, string nombre, Image icono, IEmpresa empresa, object contexto);
    }
}
