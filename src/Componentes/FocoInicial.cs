/*
 * Gives a chosen component the focus when its form loads, activates or becomes visible. The
 * constructor subscribes one handler to each of Load, Activated and VisibleChanged, and each
 * handler has its own pair of component and form fields holding the same references. A handler
 * calls PonerFoco and, once it returns true, unsubscribes itself and clears its pair. Each event
 * therefore keeps retrying until focus succeeds once and then stops. The three events are
 * independent, so focus can be set once per event.
 */
namespace Dalrazo.Rf.Componentes
{
   using System;

   using Diag = System.Diagnostics;

   using WF = System.Windows.Forms;

   /// <summary>
   /// Mecanismo para asegurarse que el foco se establece la primera vez que se muestra el formulario
   /// </summary>
   public class FocoInicial
   {
      #region Implementación

      /// <summary>
      /// El componente que controlará el foco
      /// </summary>
      private IControlaFocoInicial componenteLoad;
      private IControlaFocoInicial componenteActivated;
      private IControlaFocoInicial componenteVisibleChanged;

      /// <summary>
      /// El formulario en el que se controlará el foco
      /// </summary>
      private WF.Form formularioLoad;
      private WF.Form formularioActivated;
      private WF.Form formularioVisibleChanged;

      /// <summary>
      /// p_formulario must not be null. Through the three subscriptions the form holds references
      /// to this object, so it stays alive even if the caller discards the returned instance.
      /// </summary>
      internal FocoInicial(IControlaFocoInicial p_componente, WF.Form p_formulario)
      {
         // Para Load
         this.componenteLoad = p_componente;
         this.formularioLoad = p_formulario;
         this.formularioLoad.Load += this.formulario_EstablecerFocoLoad;

         // Para Activated
         this.componenteActivated = p_componente;
         this.formularioActivated = p_formulario;
         this.formularioActivated.Activated += this.formulario_EstablecerFocoActivated;

         // Para VisibleChanged
         this.componenteVisibleChanged = p_componente;
         this.formularioVisibleChanged = p_formulario;
         this.formularioVisibleChanged.VisibleChanged += this.formulario_EstablecerFocoVisibleChanged;
      }

      private void formulario_EstablecerFocoLoad(object sender, EventArgs e)
      {
         // Returns quietly once the pair has been cleared. If PonerFoco returns false, nothing is
         // unsubscribed and the next raise of Load tries again.
         if (this.formularioLoad == null || this.componenteLoad == null) return;

         // Renovamos el foco
         if (this.componenteLoad.PonerFoco())
         {
            try
            {
               this.formularioLoad.Load -= this.formulario_EstablecerFocoLoad;
            }
            catch (Exception excepcion)
            {
               Diag::Trace.WriteLine(string.Format("Se ha producido una excepción al establecer foco: [{0}] {1}", excepcion.GetType().Name, excepcion.Message));
            }
            finally
            {
               // finally clears the pair even when unsubscribing throws, so the guard above stops
               // any further attempt.
               this.componenteLoad = null;
               this.formularioLoad = null;
            }
         }
      }

      /// <summary>
      /// The Activated and VisibleChanged handlers repeat this pattern with their own fields, so
      /// success on one event does not unsubscribe the others.
      /// </summary>
      private void formulario_EstablecerFocoActivated(object sender, EventArgs e)
      {
         if (formularioActivated == null || componenteActivated == null) return;

         // Renovamos el foco
         if (componenteActivated.PonerFoco())
         {
            try
            {
               this.formularioActivated.Activated -= this.formulario_EstablecerFocoActivated;
            }
            catch (Exception excepcion)
            {
               Diag::Trace.WriteLine(string.Format("Se ha producido una excepción al establecer foco: [{0}] {1}", excepcion.GetType().Name, excepcion.Message));
            }
            finally
            {
               this.componenteActivated = null;
               this.formularioActivated = null;
            }
         }
      }

      private void formulario_EstablecerFocoVisibleChanged(object sender, EventArgs e)
      {
         if (formularioVisibleChanged == null || componenteVisibleChanged == null) return;

         // Renovamos el foco
         if (componenteVisibleChanged.PonerFoco())
         {
            try
            {
               this.formularioVisibleChanged.VisibleChanged -= this.formulario_EstablecerFocoVisibleChanged;
            }
            catch (Exception excepcion)
            {
               Diag::Trace.WriteLine(string.Format("Se ha producido una excepción al establecer foco: [{0}] {1}", excepcion.GetType().Name, excepcion.Message));
            }
            finally
            {
               this.componenteVisibleChanged = null;
               this.formularioVisibleChanged = null;
            }
         }
      }
      #endregion
   }
}
