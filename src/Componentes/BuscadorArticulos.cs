namespace Dalrazo.Rf.Componentes
{
   using Dalrazo.Datos;
   using Dalrazo.Datos.Entidades;
   using System;
   using System.Windows.Forms;

   /// <summary>
   /// Utilidad para obtener artículos
   /// </summary>
   public static class BuscadorArticulos
   {
      /// <summary>
      /// Default finder used by the overloads that take no finder argument. It is one static
      /// instance shared by every caller until CargarBuscador replaces it.
      /// </summary>
      private static IBuscadorArticulos buscador = new BuscadorArticulosPredeterminado();

      /// <summary>
      /// Permite cargar el buscador de artículos a utilizar
      /// </summary>
      public static void CargarBuscador(string p_nombreEnsamblado)
      {
         // A null or empty name keeps the current finder and is not treated as an error.
         if (string.IsNullOrEmpty(p_nombreEnsamblado)) return;

         // This local hides the static field, so the field changes only once loading has
         // succeeded.
         IBuscadorArticulos buscador = Entorno.CargarTipo<IBuscadorArticulos>(p_nombreEnsamblado);

         // If the type cannot be loaded, this throws and the previous finder stays in place.
         if (buscador == null) throw new Exception(string.Format("No se encontró {0}", p_nombreEnsamblado));

         // From here on, every static overload uses the new finder. The extension overloads keep
         // using the finder they are called on.
         BuscadorArticulos.buscador = buscador;
      }

      #region Métodos extensores

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticulo(this IBuscadorArticulos p_buscador, IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo)
      {
         return ObtenerArticulo(p_buscador, p_contexto, p_empresa, p_codigo, out p_articulo, null);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticulo(this IBuscadorArticulos p_buscador, IConector p_conector, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo)
      {
         return ObtenerArticulo(p_buscador, p_conector, p_empresa, p_codigo, out p_articulo, null);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticulo(this IBuscadorArticulos p_buscador, IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         bool resultado = p_buscador.ObtenerArticulo(p_contexto, p_empresa, p_codigo, out p_articulo, p_owner);

         return resultado;
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticulo(this IBuscadorArticulos p_buscador, IConector p_conector, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         // Runs the lookup inside the context the connector provides. An out parameter cannot be
         // assigned inside a lambda, so the flag and the article are carried out in an anonymous
         // object.
         var datos = p_conector.Ejecutar(p_contexto =>
                                         {
                                            Articulo art;
                                            bool seleccionado = p_buscador.ObtenerArticulo(p_contexto, p_empresa, p_codigo, out art, p_owner);

                                            return new { Seleccionado = seleccionado, Articulo = art };
                                         });

         // Both outputs are assigned only after Ejecutar returns, so nothing is assigned if it
         // throws.
         p_articulo = datos.Articulo;
         return datos.Seleccionado;
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticuloTodos(this IBuscadorArticulos p_buscador, IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo)
      {
         return ObtenerArticuloTodos(p_buscador, p_contexto, p_empresa, p_codigo, out p_articulo, null);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticuloTodos(this IBuscadorArticulos p_buscador, IConector p_conector, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo)
      {
         return ObtenerArticuloTodos(p_buscador, p_conector, p_empresa, p_codigo, out p_articulo, null);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticuloTodos(this IBuscadorArticulos p_buscador, IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         bool resultado = p_buscador.ObtenerArticuloTodos(p_contexto, p_empresa, p_codigo, out p_articulo, p_owner);

         return resultado;
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticuloTodos(this IBuscadorArticulos p_buscador, IConector p_conector, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         // Same pattern as ObtenerArticulo with a connector, but calls the finder's
         // ObtenerArticuloTodos.
         var datos = p_conector.Ejecutar(p_contexto =>
                                         {
                                            Articulo art;
                                            bool seleccionado = p_buscador.ObtenerArticuloTodos(p_contexto, p_empresa, p_codigo, out art, p_owner);

                                            return new { Seleccionado = seleccionado, Articulo = art };
                                         });

         p_articulo = datos.Articulo;
         return datos.Seleccionado;
      }

      #endregion

      #region ENSAMBLADO.ObtenerArticulo sin extensores

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticulo(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo)
      {
         // The overloads in this region read the static field on each call, so they follow
         // whatever CargarBuscador loaded last. The overloads without an owner pass null.
         return buscador.ObtenerArticulo(p_contexto, p_empresa, p_codigo, out p_articulo, null);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticulo(IConector p_conector, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo)
      {
         // Routes through the extension overload so the connector handling exists in one place
         // only.
         return ObtenerArticulo(buscador, p_conector, p_empresa, p_codigo, out p_articulo, null);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticulo(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         return buscador.ObtenerArticulo(p_contexto, p_empresa, p_codigo, out p_articulo, p_owner);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticulo(IConector p_conector, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         return ObtenerArticulo(buscador, p_conector, p_empresa, p_codigo, out p_articulo, p_owner);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticuloTodos(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo)
      {
         return buscador.ObtenerArticuloTodos(p_contexto, p_empresa, p_codigo, out p_articulo, null);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticuloTodos(IConector p_conector, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo)
      {
         return ObtenerArticuloTodos(buscador, p_conector, p_empresa, p_codigo, out p_articulo, null);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticuloTodos(IContexto p_contexto, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         return buscador.ObtenerArticuloTodos(p_contexto, p_empresa, p_codigo, out p_articulo, p_owner);
      }

      /// <summary>
      /// Busca un artículo por código de barras
      /// </summary>
      public static bool ObtenerArticuloTodos(IConector p_conector, IEmpresa p_empresa, string p_codigo, out Articulo p_articulo, IWin32Window p_owner)
      {
         return ObtenerArticuloTodos(buscador, p_conector, p_empresa, p_codigo, out p_articulo, p_owner);
      }

      #endregion
   }
}
