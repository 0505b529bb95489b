/*
 * Tests EANUCC128's parsing of GS1-128 labels, the CuadroTextoEANUC box that reads such labels
 * from keyboard input, and the Prompts component that sets control texts from a Contexto. A label
 * is a run of application identifiers. Each one is followed by either a fixed-length value or a
 * variable value that ends at the GS character. Parsed values come back converted, with dates as
 * DateTime and quantities as int, and a label that breaks a rule gives null.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dalrazo.Datos;
using Dalrazo.Rf.Componentes;
using Xunit;

namespace Dalrazo.Rf.Tests
{
    public class EtiquetasTests
    {
        /// <summary>
        /// The GS1 group separator, ASCII 29, which ends a variable-length field.
        /// </summary>
        private const char GS = '\u001D';

        [Fact]
        public void UnaEtiquetaDaSusIdentificadoresConvertidos()
        {
            // 01 takes a fixed 14 digits and 17 a fixed YYMMDD date, 260131. 10 is a variable
            // batch ending at GS, and 37 is last, so no separator closes it.
            var v_ids = EANUCC128.ObtenerIdentificadores("01084123456789051726013110LOTE-7" + GS + "3712");
            Assert.Equal("08412345678905", v_ids.ObtenerValor("01"));
            Assert.Equal(new DateTime(2026, 1, 31), v_ids.ObtenerValor<DateTime>("17"));
            Assert.Equal("LOTE-7", v_ids.Obtener("10").Valor);
            Assert.Equal(12, v_ids.ObtenerValor<int>("37"));
            Assert.True(v_ids.Leido("37"));
            // An identifier absent from the label is not read; its text value is null and its
            // typed value the type's default, 0 for int.
            Assert.False(v_ids.Leido("21"));
            Assert.Null(v_ids.ObtenerValor("21"));
            Assert.Equal(0, v_ids.ObtenerValor<int>("21"));
        }

        [Fact]
        public void LasReglasDeCamposFijosYVariables()
        {
            // A leading separator is allowed, and a variable field ends at the next one.
            Assert.Equal("ABC", EANUCC128.ObtenerIdentificadores(GS + "21ABC" + GS + "0212345678901231").ObtenerValor("21"));
            // Each variable field ends at its own separator, however many follow.
            var v_ids = EANUCC128.ObtenerIdentificadores("10LOTE1" + GS + "21SERIE9" + GS + "240REF-3");
            // 240 has a three-digit identifier, so its value starts after all three digits.
            Assert.Equal(new[] { "LOTE1", "SERIE9", "REF-3" }, new[] { "10", "21", "240" }.Select(p => v_ids.ObtenerValor(p)));
            // Day 00 is the last day of the month.
            Assert.Equal(new DateTime(2026, 2, 28), EANUCC128.ObtenerIdentificadores("17260200").ObtenerValor("17"));
            // A variable field longer than its rule does not parse.
            Assert.Null(EANUCC128.ObtenerIdentificadores("21" + new string('A', 25)));
            // A fixed field of the wrong length does not parse.
            Assert.Null(EANUCC128.ObtenerIdentificadores("01123"));
            // A quantity over eight digits is no quantity.
            Assert.Null(EANUCC128.ObtenerIdentificadores("37123456789"));
            // An impossible date throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => EANUCC128.ObtenerIdentificadores("11261301"));
        }

        [Fact]
        public void LosCuadrosDeTextoMuestranElSeparadorYLeenLaEtiqueta()
        {
            using (var v_contenedor = new System.ComponentModel.Container())
            {
                // NormaEANUCC128 turns on separator handling for typed input.
                var v_cuadro = new CuadroTextoEANUC(v_contenedor) { NormaEANUCC128 = true };
                v_cuadro.Text = "10L7";
                v_cuadro.SelectionStart = v_cuadro.Text.Length;
                var v_tecla = new KeyPressEventArgs(GS);
                // Sends GS through the protected OnKeyPress as a scanner would. The box handles
                // the key itself and shows ¬ in its place, as the text check confirms.
                Dialogos.Invocar(v_cuadro, "OnKeyPress", v_tecla);
                Assert.True(v_tecla.Handled);
                v_cuadro.AppendText("3705");
                Assert.Equal("10L7¬3705", v_cuadro.Text);
                // ¬ is read back as the separator, so 10 ends at L7 and 37 gets 05.
                var v_ids = v_cuadro.ObtenerIdentificadores();
                Assert.Equal("L7", v_ids.ObtenerValor("10"));
                // The untyped ObtenerValor already returns the converted value, the int 5 rather
                // than "05".
                Assert.Equal(5, v_ids.ObtenerValor("37"));

                v_cuadro.Text = "99";
                // Text that is no valid label gives null.
                Assert.Null(v_cuadro.ObtenerIdentificadores());
            }
        }

        [Fact]
        public void LosPromptsPonenElTextoDeLaPantalla()
        {
            var v_contexto = new Contexto();
            // Prompt texts are keyed first by screen, matching Formato, and then by prompt code;
            // VACIO maps to an empty text.
            v_contexto.Prompts["UBICAR"] = new System.Collections.Generic.Dictionary<string, string> { { "ETQ_UBIC", "Ubicación:" }, { "BTN_OK", "Confirmar" }, { "VACIO", "" } };
            var v_etiqueta = new Label { Text = "ubic" };
            var v_boton = new Button { Text = "ok" };
            var v_otra = new Label { Text = "otra" };
            var v_quitada = new Label { Text = "quitada" };
            using (var v_prompts = new Prompts { Formato = "UBICAR" })
            {
                // SetItem only links a control to a code; texts are applied by ActualizarPrompts.
                v_prompts.SetItem(v_etiqueta, "ETQ_UBIC");
                v_prompts.SetItem(v_boton, "BTN_OK");
                v_prompts.SetItem(v_otra, "VACIO");
                v_prompts.SetItem(v_quitada, "NO_EXISTE");
                v_prompts.ActualizarPrompts(v_contexto);
                // An unknown code leaves the control's text unchanged.
                Assert.Equal("quitada", v_quitada.Text);
                v_prompts.SetItem(v_quitada, "BTN_OK");
                // An empty code unlinks the control, so the second update does not give it the
                // BTN_OK text.
                v_prompts.SetItem(v_quitada, "");
                v_prompts.ActualizarPrompts(v_contexto);
                // GetItem returns the code a control is linked to.
                Assert.Equal("ETQ_UBIC", v_prompts.GetItem(v_etiqueta));
            }
            // Applied texts remain after the component is disposed.
            Assert.Equal("Ubicación:", v_etiqueta.Text);
            Assert.Equal("Confirmar", v_boton.Text);
            // An empty prompt text does not overwrite the control's text.
            Assert.Equal("otra", v_otra.Text);
            Assert.Equal("quitada", v_quitada.Text);
        }
    }
}
