/*
 * Adapts a reflection attribute provider to IDecorable: ObtenerAtributo returns the single
 * non-inherited attribute of type T, null when there is none, and throws when there are several.
 */
using System.Linq;
using System.Reflection;

namespace Dalrazo.Rf.Componentes.Bd
{
    internal class FachadaICustomAttributeProvider : IDecorable
    {
        private ICustomAttributeProvider atributos;

        public FachadaICustomAttributeProvider(ICustomAttributeProvider p_atributos)
        {
            atributos = p_atributos;
        }

        public T ObtenerAtributo<T>()
        {
            object v_atributo = atributos.GetCustomAttributes(typeof(T), false).SingleOrDefault();
            return (T)v_atributo;
        }
    }
}
