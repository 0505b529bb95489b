using System.ComponentModel;
using System.Windows.Forms;

namespace Dalrazo.Rf.Componentes.Experimental
{
    partial class FormularioDinamico
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelBotones = new FlowLayoutPanel();
            this.panelContenido = new FlowLayoutPanel();
            this.marco1.SuspendLayout();
            this.SuspendLayout();
            // 
            // marco1
            // 
            this.marco1.Controls.Add(this.panelContenido);
            this.marco1.Text = "FormularioDinamico";
            this.marco1.Controls.SetChildIndex(this.panelContenido, 0);
            // 
            // panelBotones
            // 
            this.panelBotones.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.panelBotones.Location = new System.Drawing.Point(42, 292);
            this.panelBotones.Name = "panelBotones";
            this.panelBotones.Size = new System.Drawing.Size(191, 26);
            this.panelBotones.TabIndex = 2;
            // 
            // panelContenido
            // 
            this.panelContenido.Location = new System.Drawing.Point(3, 37);
            this.panelContenido.Name = "panelContenido";
            this.panelContenido.Size = new System.Drawing.Size(224, 246);
            this.panelContenido.TabIndex = 2;
            // 
            // FormularioDinamico
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.panelBotones);
            this.Name = "FormularioDinamico";
            this.Text = "FormularioDinamico";
            this.Controls.SetChildIndex(this.marco1, 0);
            this.Controls.SetChildIndex(this.panelBotones, 0);
            this.marco1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private FlowLayoutPanel panelBotones;
        private FlowLayoutPanel panelContenido;
    }
}
