/*
 * Text box for GS1-128 entry. When NormaEANUCC128 is on, a typed group separator (character 0x1D)
 * is shown as a visible '¬'. After validation the text is turned back into separators and split
 * into application identifiers.
 */
namespace Dalrazo.Rf.Componentes
{
   using System;
   using System.ComponentModel;
   using System.Linq;

   using WF = System.Windows.Forms;

   /// <summary>
   /// Cuadro de texto destinado a la entrada de EANUCC-128
   /// </summary>
   public class CuadroTextoEANUCC128 : Dalrazo.Windows.Forms.CuadroTexto
   {
      [DefaultValue(false)]
      public bool NormaEANUCC128 { get; set; }

      public CuadroTextoEANUCC128()
      {
         this.NormaEANUCC128 = false;
      }

      public CuadroTextoEANUCC128(IContainer container)
         : this()
      {
         container.Add(this);
      }

      protected override void OnValidating(CancelEventArgs e)
      {
         base.OnValidating(e);
      }

      protected override void OnValidated(EventArgs e)
      {
         base.OnValidated(e);

         this.ObtenerIdentificadores();
      }

      protected override void OnKeyPress(WF.KeyPressEventArgs e)
      {
         base.OnKeyPress(e);

         // Base handlers run first. Setting Handled keeps the raw control character out of the
         // text, and assigning SelectedText puts '¬' at the caret, replacing any selection.
         if (NormaEANUCC128 && (e.KeyChar == 0X1D))
         {
            e.Handled = true;
            this.SelectedText = "¬";
         }
      }

      /// <summary>
      /// Obtiene los identificadores del código GS1-128 (UCC/EAN).
      /// </summary>
      public IdentificadorAplicacion[] ObtenerIdentificadores()
      {
         // This undoes the '¬' substitution so the parser sees real separators. It runs whatever
         // NormaEANUCC128 is, and any parse exception yields null rather than an empty array.
         string codigo = this.Text.Replace('¬', '\u001D');

         IdentificadorAplicacion[] ids;

         try
         {
            ids = EANUCC128.ObtenerIdentificadores(codigo).Select(p_identificador => new IdentificadorAplicacion(p_identificador.Clave, p_identificador.Valor)).ToArray();
         }
         catch
         {
            ids = null;
         }

         return ids;
      }
   }
}
