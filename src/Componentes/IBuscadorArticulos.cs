/*
 * Contract for looking up an article by code within a context and a company. Each method returns a
 * bool and the article through an out parameter, and takes a window to pass as owner.
 */
using Dalrazo.Datos;
using Dalrazo.Datos.Entidades;
using System.Windows.Forms;

namespace Dalrazo.Rf.Componentes
{
    public interface IBuscadorArticulos
    {
        bool ObtenerArticulo(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner);

        bool ObtenerArticuloTodos(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner);
    }
}
