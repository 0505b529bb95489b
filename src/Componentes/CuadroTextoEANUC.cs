using System.Windows.Forms;
using System.ComponentModel;

namespace Dalrazo.Rf.Componentes
{
   /// <summary>
   /// Text box for EAN/UCC codes. All of its behaviour comes from CuadroTextoEANUCC128. The components
   /// field is only ever disposed.
   /// </summary>
   public class CuadroTextoEANUC : CuadroTextoEANUCC128
   {
      private System.ComponentModel.IContainer components = null;

      public CuadroTextoEANUC()
      {
      }

      public CuadroTextoEANUC(IContainer container)
         : base(container)
      {

      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Código generado por el Diseñador de Windows Forms

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
      }

      #endregion
   }
}
