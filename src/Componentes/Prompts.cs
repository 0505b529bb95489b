/*
 * Adds an Item string to every Windows Forms control except DataGridView. ActualizarPrompts looks
 * each control's Item up in a dictionary built from the context and Formato, then writes any
 * non-empty text it finds into that control's Text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalrazo.Datos;

namespace Dalrazo.Rf.Componentes
{
	[ProvideProperty("Item", typeof(Control))]
	public partial class Prompts : Component, IExtenderProvider
    {
        public String Formato { get; set; }
        /// <summary>
        /// Holds only controls with a non-empty Item.
        /// </summary>
        IDictionary<Control, string> items = new Dictionary<Control, string>();

        public Prompts()
		{
			InitializeComponent();
		}

		bool IExtenderProvider.CanExtend(object extendee)
		{
			return extendee is Control && !(extendee is DataGridView);
		}

        public void ActualizarPrompts(IContexto contexto)
        {
            IDictionary<string, string> prompts = UtilidadesContexto.ObtenerPrompts(contexto, Formato);
            foreach (var item in items)
            {
                string prompt;
                // Controls whose Item is missing from the dictionary, or whose prompt is empty,
                // keep their current Text.
                if (prompts.TryGetValue(item.Value, out prompt))
                    if(!String.IsNullOrEmpty(prompt))
                        item.Key.Text = prompt;
            }
        }

        [DefaultValue("")]
        public string GetItem(Control control)
        {
			string value;
			if (!items.TryGetValue(control, out value) || value == null)
				value = "";

			return value;
		}

		public void SetItem(Control control, string value)
		{
			// An empty value unregisters the control, so GetItem reads it back as "".
			if (String.IsNullOrEmpty(value))
				items.Remove(control);
			else
			{
				if (items.ContainsKey(control))
					items[control] = value;
				else
					items.Add(control, value);

				foreach (var item in items)
					item.Key.Invalidate();
			}
		}
	}
}
