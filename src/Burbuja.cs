/*
 * Draws a bubble-shaped frame bitmap. When Imagen is set, it also draws a picture cut to the
 * bubble's shape, with a reflection layer on top. Every layer is scaled into one target rectangle,
 * which is the whole client area without a picture or the BestFit of the picture's size with one.
 * The layers are composed off-screen in a 32-bit bitmap and copied to the screen in a single draw.
 */
using System;

using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalrazo.Rf
{
    public class Burbuja : Control
    {
        public Burbuja()
        {
            InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Burbuja(IContainer container)
        {
            // The container then disposes this control along with its other components.
            container.Add(this);
            InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        [DefaultValue(typeof(Image), "")]
        public Image Imagen
        {
            get { return imagen; }
            set
            {
                imagen = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle target;
            // Without a picture, the frame fills the control and may stretch. With one, the frame
            // takes the picture's proportions.
            if(imagen == null) target = ClientRectangle;
            else target = BestFit(ClientRectangle, imagen.Size);

            using(Bitmap bitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using(Graphics g = Graphics.FromImage(bitmap))
                {
                    g.PixelOffsetMode = PixelOffsetMode.None;

                    g.DrawImage(Componentes.IU.burbuja, target);

                    if(imagen != null)
                    {
                        using(Bitmap capaImagen = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                        {
                            using(Graphics g1 = Graphics.FromImage(capaImagen))
                            {
                                GraphicsState state = g1.Save();
                                g1.SmoothingMode = SmoothingMode.AntiAlias;
                                g1.InterpolationMode = InterpolationMode.HighQualityBilinear;
                                g1.PixelOffsetMode = PixelOffsetMode.None;

                                // The picture is inset 3 pixels on each side of target.
                                g1.DrawImage(imagen, Rectangle.Inflate(target, -3, -3));
                                // Returns to the default smoothing and interpolation before the
                                // mask is drawn.
                                g1.Restore(state);
                                // The mask is scaled into target as the frame is, so the two line up.
                                g1.DrawImage(Componentes.IU.burbuja_mascara, target);
                            }
                            // Every pure magenta pixel in the layer, whether it comes from the
                            // mask or the picture itself, becomes fully transparent. This is how
                            // the mask cuts away the picture.
                            capaImagen.MakeTransparent(Color.Magenta);
                            // The picture already stands at target, so the layer is drawn 1:1.
                            g.DrawImage(capaImagen, ClientRectangle);
                            // The reflection is drawn last, over the cut picture.
                            g.DrawImage(Componentes.IU.burbuja_reflejo, target);
                        }
                    }
                }
                e.Graphics.DrawImage(bitmap, ClientRectangle);
            }
        }

        /// <summary>
        /// Divides objeto by the larger of its width and height ratios to marco, so it fits inside
        /// and touches two opposite sides, then centres it. For example, marco 100×50 at (0,0) and
        /// objeto 200×200 give ratios 2 and 4. Dividing by 4 gives 50×50, placed at (25,0). Smaller
        /// objects are scaled up, and results are truncated to int.
        /// </summary>
        public static Rectangle BestFit(Rectangle marco, Size objeto)
        {
            // Find the larger of the widths and heights
            float anchoObjeto = objeto.Width;
            float altoObjeto = objeto.Height;
            float maxRatio = Math.Max(anchoObjeto / marco.Width, altoObjeto / marco.Height);

            // Scale the dimensions by that ratio
            anchoObjeto /= maxRatio;
            altoObjeto /= maxRatio;

            // Calculate the X and Y coords to center the image
            float x = marco.X + (marco.Width - anchoObjeto) / 2;
            float y = marco.Y + (marco.Height - altoObjeto) / 2;

            return new Rectangle((int) x, (int) y, (int) anchoObjeto, (int) altoObjeto);
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        Image imagen;
        private System.ComponentModel.IContainer components = null;
    }
}
