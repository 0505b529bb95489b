namespace Dalrazo.Rf.Componentes
{
   using WF = System.Windows.Forms;

   public static class UtilidadesForms
   {
      #region Extensores del formulario

      /// <summary>
      /// Metodo extensor de formulario para inicializar la clase de foco inicial
      /// </summary>
      public static FocoInicial EstablecerFoco(this WF.Form formulario, IControlaFocoInicial componente)
      {
         return new FocoInicial(componente, formulario);
      }

      /// <summary>
      /// The form's event subscriptions keep the returned FocoInicial alive, so callers need not
      /// store it.
      /// </summary>
      public static FocoInicial EstablecerFoco(this WF.Form formulario, WF.Control control)
      {
         // Creamos el objeto de control inicial
         ControlaFocoInicialControl componente = new ControlaFocoInicialControl(control);

         return new FocoInicial(componente, formulario);
      }

      #endregion
   }
}
