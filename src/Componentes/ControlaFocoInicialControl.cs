namespace Dalrazo.Rf.Componentes
{
   using WF = System.Windows.Forms;

   /// <summary>
   /// Foco inicial para Control
   /// </summary>
   internal class ControlaFocoInicialControl : IControlaFocoInicial
   {
      private WF.Control control;

      public ControlaFocoInicialControl(WF.Control control)
      {
         this.control = control;
      }
      #region IControlaFoco Members

      /// <summary>
      /// Pone el foco inicial
      /// </summary>
      public bool PonerFoco()
      {
         // Focus returns false while the control cannot take focus. FocoInicial then retries on
         // the next event.
         return this.control.Focus();
      }

      #endregion IControlaFoco Members
   }
}
