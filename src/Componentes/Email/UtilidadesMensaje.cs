/*
 * Turns local images referenced in an HTML body into inline attachments of a message. CargarHtml
 * parses the HTML and gives each eligible img a Content-ID. It rewrites the img's src to point at
 * that ID, appends the new attachments after any existing ones and stores the rewritten HTML as
 * the message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HtmlAgilityPack;

namespace Dalrazo.Rf.Componentes.Email
{
    public static class UtilidadesMensaje
    {
        private static IDictionary<string, string> tablaTiposMime = new Dictionary<string, string>
        {
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" }
        };

        public static void CargarHtml(this IMensaje p_mensaje, string p_html)
        {
            HtmlDocument v_html = new HtmlDocument();
            v_html.LoadHtml(p_html);

            var v_imagenes = v_html.DocumentNode.Descendants("img");

            var v_adjuntos = new List<Adjunto>();
            foreach (var v_imagen in v_imagenes)
            {
                // Images without a src or with a remote address, and images whose extension is not
                // jpg, jpeg or png, are left unchanged. The lookup is case-sensitive, so ".PNG" is
                // skipped.
                string v_fuente = v_imagen.GetAttributeValue("src", null);
                if (string.IsNullOrEmpty(v_fuente) || (Uri.TryCreate(v_fuente, UriKind.Absolute, out Uri v_uri) && !v_uri.IsFile))
                {
                    continue;
                }

                string v_fuenteExtension = Path.GetExtension(v_fuente);
                string v_fuenteTipoMime;
                if (!tablaTiposMime.TryGetValue(v_fuenteExtension, out v_fuenteTipoMime))
                {
                    continue;
                }

                string v_imagenNombre = Path.GetFileNameWithoutExtension(v_fuente);
                // A src of img/mi logo.png gives the ID <guid>_mi_logo and the new src
                // cid:<guid>_mi_logo. The GUID keeps IDs distinct when two images share a name.
                string v_id = string.Format("{0}_{1}", Guid.NewGuid().ToString(), v_imagenNombre).Replace(' ', '_');

                Adjunto v_adjunto = new Adjunto(v_fuente, v_id, v_fuenteTipoMime);
                v_adjuntos.Add(v_adjunto);

                v_imagen.SetAttributeValue("src", "cid:" + v_id);
            }

            // Existing attachments stay first, and a null Adjuntos array counts as empty.
            p_mensaje.Adjuntos = (p_mensaje.Adjuntos ?? Enumerable.Empty<Adjunto>()).Concat(v_adjuntos).ToArray();
            p_mensaje.Texto = v_html.DocumentNode.OuterHtml;
        }
    }
}
