using System.Net.Mail;

namespace Dalrazo.Rf.Componentes.Email
{
    /// <summary>
    /// Path of a file to attach. Id becomes the Content-ID used by cid: references, and Tipo is the
    /// MIME type; both may be null.
    /// </summary>
    public class Adjunto
    {
        public string Ruta { get; private set; }
        public string Id { get; private set; }
        public string Tipo { get; private set; }

        public Adjunto(string p_ruta) : this(p_ruta, null, null)
        {}

        public Adjunto(string p_ruta, string p_id, string p_tipo)
        {
            Ruta = p_ruta;
            Id = p_id;
            Tipo = p_tipo;
        }

        /// <summary>
        /// The mail attachment. A null Tipo or Id is not set: the file's own type is used and no
        /// Content-ID is written.
        /// </summary>
        internal Attachment CrearAdjuntoCorreo()
        {
            Attachment v_adjunto = Tipo == null ? new Attachment(Ruta) : new Attachment(Ruta, Tipo);
            if (Id != null)
                v_adjunto.ContentId = Id;
            return v_adjunto;
        }
    }
}
