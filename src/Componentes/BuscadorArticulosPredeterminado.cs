/*
 * Default article lookup. Each method reads the company parameter PDA_CODIF_EQUIV_ART for the
 * company's group and company code, then passes it with the scanned code to UtilidadesArticulo.
 * Success is reported as a non-null article; p_contexto, p_empresa and its Grupo are dereferenced,
 * so a null there throws.
 */
namespace Dalrazo.Rf.Componentes
{
   using System.Windows.Forms;

   using Dalrazo.Datos;
   using Dalrazo.Datos.Entidades;

   public class BuscadorArticulosPredeterminado : IBuscadorArticulos
   {
      #region IBuscadorArticulos Members

      public bool ObtenerArticulo(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         string tipoEquivalencia = p_contexto.Param_pkg.DAME_PARAM_EMP(p_empresa.Grupo.Codigo, p_empresa.Codigo, "PDA_CODIF_EQUIV_ART");
         p_articulo = UtilidadesArticulo.ObtenerArticulo(p_contexto, p_empresa.Grupo, p_codigo, tipoEquivalencia);

         return p_articulo != null;
      }

      /// <summary>
      /// Busca articulos bajo cualquier condición
      /// </summary>
      public bool ObtenerArticuloTodos(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         string tipoEquivalencia = p_contexto.Param_pkg.DAME_PARAM_EMP(p_empresa.Grupo.Codigo, p_empresa.Codigo, "PDA_CODIF_EQUIV_ART");
         // Same steps as ObtenerArticulo above; only the UtilidadesArticulo method called differs.
         p_articulo = UtilidadesArticulo.ObtenerArticuloTodos(p_contexto, p_empresa.Grupo, p_codigo, tipoEquivalencia);

         return p_articulo != null;
      }

      #endregion
   }
}
