/*
 * Contract for anything that can return an attribute of a requested type.
 */
namespace Dalrazo.Rf.Componentes.Bd
{
    internal interface IDecorable
    {
        T ObtenerAtributo<T>();
    }
}
