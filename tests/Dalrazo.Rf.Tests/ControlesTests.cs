/*
 * Windows Forms tests of the component library: where the initial focus lands, the exit buttons
 * handing on their DialogResult, the hover highlight, how Burbuja fits its image, and how
 * GeneradorForm lays out a Tabla description. Each test registers a callback with
 * Dialogos.AlMostrar and then calls ShowDialog. The callback inspects the live form and closes it,
 * which is what lets ShowDialog return. Pixel renders a control off screen so colours can be
 * compared.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalrazo.Rf.Componentes;
using Dalrazo.Rf.Componentes.Experimental;
using Xunit;
using Boton = Dalrazo.Rf.Componentes.Experimental.Boton;
using Tabla = Dalrazo.Rf.Componentes.Experimental.Tabla;

namespace Dalrazo.Rf.Tests
{
    public class ControlesTests
    {
        /// <summary>
        /// Renders the control at its current size into a bitmap of the same size. x and y must lie
        /// inside Width and Height, or GetPixel throws. The bitmap is disposed after the single
        /// read.
        /// </summary>
        private static Color Pixel(Control p_control, int x, int y)
        {
            using (var v_imagen = new Bitmap(p_control.Width, p_control.Height))
            {
                p_control.DrawToBitmap(v_imagen, new Rectangle(0, 0, p_control.Width, p_control.Height));
                return v_imagen.GetPixel(x, y);
            }
        }

        [Fact]
        public void ElFocoInicialVaAlControlIndicadoEnCuantoPuedeTomarlo()
        {
            using (var v_form = new Form())
            {
                // The second box comes after the first in tab order, so it ending up active shows
                // that EstablecerFoco took effect.
                var v_primero = new TextBox { Location = new Point(5, 5) };
                var v_segundo = new TextBox { Location = new Point(5, 35) };
                v_form.Controls.AddRange(new Control[] { v_primero, v_segundo });
                v_form.EstablecerFoco(v_segundo);
                Control v_activo = null;
                Dialogos.AlMostrar(p_form => { v_activo = p_form.ActiveControl; p_form.Close(); });
                v_form.ShowDialog();
                Assert.Same(v_segundo, v_activo);
            }

            // A control that cannot take the focus yet gets it at the next activation.
            using (var v_form = new Form())
            {
                var v_primero = new TextBox { Location = new Point(5, 5) };
                // While the second box is disabled it cannot take focus when the form is shown, so
                // the pending focus has to wait.
                var v_segundo = new TextBox { Location = new Point(5, 35), Enabled = false };
                v_form.Controls.AddRange(new Control[] { v_primero, v_segundo });
                v_form.EstablecerFoco(v_segundo);
                Control v_antes = null, v_despues = null;
                Dialogos.AlMostrar(p_form =>
                {
                    v_antes = p_form.ActiveControl;
                    v_segundo.Enabled = true;
                    // Dialogos.Invocar calls the protected OnActivated by name, standing in for
                    // the form being activated again once the box is enabled.
                    Dialogos.Invocar(p_form, "OnActivated", EventArgs.Empty);
                    v_despues = p_form.ActiveControl;
                    p_form.Close();
                });
                v_form.ShowDialog();
                Assert.NotSame(v_segundo, v_antes);
                Assert.Same(v_segundo, v_despues);
            }
        }

        [Fact]
        public void BotonSalirCierraConSuResultadoYElTrianguloSeIluminaAlPasar()
        {
            using (var v_form = new Form { ClientSize = new Size(120, 120) })
            {
                // The Size is set only so the button has a visible area on the form.
                var v_salir = new BotonSalir { DialogResult = DialogResult.Abort, Size = new Size(40, 40) };
                v_salir.DialogResult = (DialogResult)99;
                // The white background and red highlight make the two states easy to tell apart at
                // pixel (10, 10).
                var v_menu = new BotonSalirMenu { BackColor = Color.White, ColorResaltado = Color.Red, Location = new Point(60, 0), Size = new Size(40, 40) };
                v_form.Controls.AddRange(new Control[] { v_salir, v_menu });
                Color v_antes = Color.Empty, v_encima = Color.Empty;
                Dialogos.AlMostrar(p_form =>
                {
                    // This is read before any mouse event, so it should be the plain background.
                    v_antes = Pixel(v_menu, 10, 10);
                    Dialogos.Invocar(v_menu, "OnMouseEnter", EventArgs.Empty);
                    // The timer runs on the dialog's message loop. The pixel is read 400 ms after
                    // the mouse enters, and then the exit button is clicked, which ends
                    // ShowDialog. Disposing the timer first makes Tick run once.
                    var v_espera = new Timer { Interval = 400 };
                    v_espera.Tick += (sender, e) =>
                    {
                        v_espera.Dispose();
                        v_encima = Pixel(v_menu, 10, 10);
                        v_salir.PerformClick();
                    };
                    v_espera.Start();
                });
                // ShowDialog returns Abort, the result that comes out of the BotonSalir click.
                Assert.Equal(DialogResult.Abort, v_form.ShowDialog());
                Assert.Equal(Color.White.ToArgb(), v_antes.ToArgb());
                Assert.Equal(Color.Red.ToArgb(), v_encima.ToArgb());

                // The menu exit button hands its result on too (Close alone would give Cancel).
                v_menu.DialogResult = DialogResult.Ignore;
                // PerformClick runs before Close, so the Ignore result is set before the form
                // closes.
                Dialogos.AlMostrar(p_form => { v_menu.PerformClick(); p_form.Close(); });
                Assert.Equal(DialogResult.Ignore, v_form.ShowDialog());
            }
        }

        [Fact]
        public void LaBurbujaEncajaLaImagenEnSuMarco()
        {
            // A blue picture twice as wide as it is tall goes into a square 40×40 frame.
            using (var v_imagen = new Bitmap(20, 10))
            using (var v_burbuja = new Burbuja { Size = new Size(40, 40) })
            {
                using (var g = Graphics.FromImage(v_imagen)) g.Clear(Color.Blue);
                v_burbuja.Imagen = v_imagen;
                // The 2:1 picture fits 40x20, centred at rows 10-29, and is drawn 3 px inside it.
                Assert.Equal(Color.Blue.ToArgb(), Pixel(v_burbuja, 20, 14).ToArgb());
                // The fitted rows 10 to 29 minus the 3 px inset leave 13 to 26, so rows 14 and 25
                // are inside. Row 5 is in the empty band above.
                Assert.Equal(Color.Blue.ToArgb(), Pixel(v_burbuja, 20, 25).ToArgb());
                Assert.NotEqual(Color.Blue.ToArgb(), Pixel(v_burbuja, 20, 5).ToArgb());
            }
        }

        [Fact]
        public void ElFormularioGeneradoColocaCadaCeldaYSusBotonesActuan()
        {
            bool v_pulsado = false;
            // Cells are placed by column and row, matching TableLayoutPanelCellPosition(column,
            // row). The cell at (1, 0) has no content.
            var v_tabla = new Tabla
            {
                Columnas = new[] { Columna.Automatica(), Columna.Porcentual(100) },
                Filas = new[] { Fila.Automatica(), Fila.Fija(30) },
                Celdas = new[]
                {
                    Celda.En(0, 0).Contenido(new Prompt { Texto = "Ubicación" }),
                    Celda.En(1, 1).Contenido(new Boton { Texto = "Confirmar", Accion = p => v_pulsado = true }),
                    Celda.En(1, 0)
                }
            };
            using (Form v_form = GeneradorForm.Generar("Ubicar", null, v_tabla))
            {
                var v_panel = Dialogos.Controles<TableLayoutPanel>(v_form).Single();
                // The empty cell produces no control, so only the label and the button are
                // counted.
                Assert.Equal(2, v_panel.Controls.Count);
                var v_etiqueta = v_panel.Controls.OfType<Label>().Single();
                Assert.Equal("Ubicación", v_etiqueta.Text);
                Assert.Equal(new TableLayoutPanelCellPosition(0, 0), v_panel.GetCellPosition(v_etiqueta));
                var v_boton = v_panel.Controls.OfType<Button>().Single();
                Assert.Equal(new TableLayoutPanelCellPosition(1, 1), v_panel.GetCellPosition(v_boton));
                // Clicking the button found by its text should run Accion and set v_pulsado.
                Dialogos.AlMostrar(p_form => { Dialogos.Boton(p_form, "Confirmar").PerformClick(); p_form.Close(); });
                v_form.ShowDialog();
                Assert.True(v_pulsado);
                Assert.Equal("Ubicar", v_form.Text);
            }

            // A Tabla with no Columnas, Filas or Celdas set makes Generar throw
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => GeneradorForm.Generar("Ubicar", null, new Tabla()));
        }

        [Fact]
        public void CadaControlGeneradoCabeEnteroEnSuTabla()
        {
            var v_botones = new Tabla
            {
                Columnas = new[] { Columna.Porcentual(50), Columna.Porcentual(50) },
                Filas = new[] { Fila.Automatica() },
                Celdas = new[] { Celda.En(0, 0).Contenido(new Boton { Texto = "Aceptar" }), Celda.En(1, 0).Contenido(new Boton { Texto = "Cancelar" }) }
            };
            // The outer table has seven automatic rows of prompts in column 0 and a 100% row whose
            // column 1 holds the nested two-button table.
            var v_tabla = new Tabla
            {
                Columnas = new[] { Columna.Porcentual(40), Columna.Porcentual(60) },
                Filas = Enumerable.Repeat(Fila.Automatica(), 7).Concat(new[] { Fila.Porcentual(100) }).ToArray(),
                Celdas = Enumerable.Range(0, 7).Select(i => Celda.En(0, i).Contenido(new Prompt { Texto = "Dato " + i })).Concat(new[] { Celda.En(1, 7).Contenido(v_botones) }).ToArray()
            };
            using (Form v_form = GeneradorForm.Generar("Expedir", null, v_tabla))
            {
                Control[] v_fuera = null;
                Dialogos.AlMostrar(p_form =>
                {
                    // The search starts from the parent of the first TableLayoutPanel and collects
                    // every control whose Bounds are not fully inside its parent's client
                    // rectangle. It runs inside AlMostrar, when the form is shown and laid out.
                    v_fuera = Dialogos.Controles<Control>(Dialogos.Controles<TableLayoutPanel>(p_form).First().Parent)
                        .Where(p_control => !p_control.Parent.ClientRectangle.Contains(p_control.Bounds)).ToArray();
                    p_form.Close();
                });
                v_form.ShowDialog();
                // An empty list means no generated control is clipped by its container.
                Assert.Empty(v_fuera);
            }
        }
    }
}
