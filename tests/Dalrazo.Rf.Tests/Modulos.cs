/*
 * Supplies the types that EntornoTests loads by reflection from this assembly. One is a module
 * implementing both module interfaces, which writes what it was run with into a static field that
 * the tests read back. The other is an article finder that matches the description instead of a
 * code.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalrazo.Datos;
using Dalrazo.Datos.Entidades;
using Dalrazo.Rf.Componentes;

namespace Dalrazo.Rf.Tests
{
    /// <summary>A module as the launcher loads it from this assembly.</summary>
    public class ModuloPrueba : IModulo, IModulo2
    {
        /// <summary>
        /// Shared by every test; each Ejecutar overwrites it, for example with "Entradas/01".
        /// </summary>
        public static string Ejecutado;

        public void Ejecutar(IConector conector, string nombre, Image icono, IEmpresa empresa, object contexto)
        {
            Ejecutado = nombre + "/" + empresa.Codigo;
        }

        public void Ejecutar(IConector p_conector, string p_nombre, Image p_icono, IEmpresa p_empresa, Almacen p_almacen, IDictionary<string, object> p_parametros)
        {
            Ejecutado = p_nombre + "/" + p_almacen.Codigo + "/" + p_parametros["turno"];
        }
    }

    /// <summary>A finder loaded from this assembly: it looks articles up by description.</summary>
    public class BuscadorPorDescripcion : IBuscadorArticulos
    {
        public bool ObtenerArticulo(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
        {
            // Returns the first active article whose description equals the text exactly, or null.
            p_articulo = p_contexto.Articulos.FirstOrDefault(p => p.Activo && p.Descripcion == p_codigo);
            return p_articulo != null;
        }

        public bool ObtenerArticuloTodos(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
        {
            // The same search without the Activo filter, so inactive articles match too.
            p_articulo = p_contexto.Articulos.FirstOrDefault(p => p.Descripcion == p_codigo);
            return p_articulo != null;
        }
    }
}
