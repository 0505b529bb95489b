/*
 * Tests three modal pickers: FormularioAlbaranes, FormularioSeleccionCliente, and FormularioFecha
 * for a month and year within limits. Each test queues its answers with Dialogos before the
 * blocking Abrir call. Those answers choose a grid row through CurrentCell and then double-click
 * it or press a button. Abrir returns the DialogResult, and the picked item comes back through an
 * out or ref argument.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dalrazo.Rf.Componentes;
using Xunit;

namespace Dalrazo.Rf.Tests
{
    public class SeleccionTests
    {
        /// <summary>
        /// Minimal implementation with settable properties, used only as grid rows.
        /// </summary>
        private class Albaran : IAlbaranFormularioSeleccion
        {
            public string Tipo { get; set; }
            public int Numero { get; set; }
            public string Estado { get; set; }
            public DateTime Fecha { get; set; }
        }

        private static readonly Albaran[] albaranes =
        {
            new Albaran { Tipo = "AV", Numero = 101, Estado = "P", Fecha = new DateTime(2026, 12, 1) },
            new Albaran { Tipo = "AV", Numero = 102, Estado = "S", Fecha = new DateTime(2026, 12, 2) }
        };

        /// <summary>
        /// Setting CurrentCell selects the row as a click would; the form holds exactly one
        /// DataGridView.
        /// </summary>
        private static void ElegirFila(Form p_form, int p_fila)
        {
            var v_tabla = Dialogos.Controles<DataGridView>(p_form).Single();
            v_tabla.CurrentCell = v_tabla.Rows[p_fila].Cells[0];
        }

        private static void DobleClic(Form p_form, int p_fila)
        {
            ElegirFila(p_form, p_fila);
            // DataGridView has no public way to raise a double click, so the protected
            // OnCellDoubleClick is called.
            Dialogos.Invocar(Dialogos.Controles<DataGridView>(p_form).Single(), "OnCellDoubleClick", new DataGridViewCellEventArgs(0, p_fila));
        }

        [Fact]
        public void ElAlbaranSeEligePorDobleClicOAceptarYNuevoDevuelveSuResultado()
        {
            IAlbaranFormularioSeleccion v_albaran;
            Dialogos.AlMostrar(p_form => DobleClic(p_form, 1));
            // Double-clicking row 1 accepts at once, returning OK and the second entry, number
            // 102.
            Assert.Equal(DialogResult.OK, FormularioAlbaranes.Abrir(albaranes, out v_albaran));
            Assert.Equal(102, v_albaran.Numero);

            Dialogos.AlMostrar(p_form => { ElegirFila(p_form, 0); Dialogos.Boton(p_form, "Seleccionar").PerformClick(); });
            Assert.Equal(DialogResult.OK, FormularioAlbaranes.Abrir(albaranes, out v_albaran));
            Assert.Equal(101, v_albaran.Numero);

            Dialogos.Pulsar("Nuevo");
            // With true, a Nuevo button is shown; pressing it returns the DialogResult passed,
            // here Retry, and a null selection.
            Assert.Equal(DialogResult.Retry, FormularioAlbaranes.Abrir(true, DialogResult.Retry, albaranes, out v_albaran));
            Assert.Null(v_albaran);

            // The null list is rejected before any dialog shows, since no answer is queued and the
            // call would otherwise block.
            Assert.Throws<ArgumentNullException>(() => FormularioAlbaranes.Abrir(null, out v_albaran));
        }

        [Fact]
        public void ElClienteElegidoVuelveConSuTipo()
        {
            // Abrir is generic, so the picked item comes back with its own type and its Nombre is
            // reachable without a cast.
            var v_clientes = new[] { new FormularioSeleccionCliente.Cliente(7, "Frutas Ebro"), new FormularioSeleccionCliente.Cliente(9, "Lonja Norte") };
            FormularioSeleccionCliente.Cliente v_cliente;

            Dialogos.AlMostrar(p_form => { ElegirFila(p_form, 1); Dialogos.Boton(p_form, "Seleccionar").PerformClick(); });
            Assert.Equal(DialogResult.OK, FormularioSeleccionCliente.Abrir(v_clientes, out v_cliente));
            Assert.Equal("Lonja Norte", v_cliente.Nombre);

            // The type argument is written out because a null list gives nothing to infer it from.
            Assert.Throws<ArgumentNullException>(() => FormularioSeleccionCliente.Abrir<FormularioSeleccionCliente.Cliente>(null, out v_cliente));
        }

        [Fact]
        public void LaFechaSigueAlMesYAlAnyoDentroDeLosLimites()
        {
            var v_fecha = new DateTime(2026, 1, 31);
            Dialogos.AlMostrar(p_form =>
            {
                var v_meses = Dialogos.Controles<ComboBox>(p_form).Single();
                var v_anyo = Dialogos.Controles<NumericUpDown>(p_form).Single();
                // 31 January, the last day, moved to February gives its last day.
                v_meses.SelectedIndex = 1;
                // SelectedIndex is zero-based, so 1 is February, and 2026 has no 29th.
                Assert.Equal(new DateTime(2026, 2, 28), ((FormularioFecha)p_form).Fecha);
                // June lies past the upper limit: the date goes to the limit, and the month with it.
                v_meses.SelectedIndex = 5;
                // Index 5 is June, past 15 March 2026, so the form moves back to March, index 2.
                Assert.Equal(3, v_meses.SelectedIndex + 1);
                // A year past the limit is also sent back.
                v_anyo.Value = 2027;
                // 2027 is past the limit year and the box returns to 2026.
                Assert.Equal(2026, (int)v_anyo.Value);
                Dialogos.Boton(p_form, "Aceptar").PerformClick();
            });
            // The limits run from 1 June 2025 to 15 March 2026, and the date ends on the upper
            // limit day after the month was pulled back.
            Assert.Equal(DialogResult.OK, FormularioFecha.Abrir(ref v_fecha, new DateTime(2025, 6, 1), new DateTime(2026, 3, 15)));
            Assert.Equal(new DateTime(2026, 3, 15), v_fecha);

            // A date past the upper limit is brought within it.
            v_fecha = new DateTime(2026, 9, 9);
            Dialogos.Pulsar("Aceptar");
            // Only Aceptar is pressed, so 9 September 2026 is moved to 15 March as the form opens.
            FormularioFecha.Abrir(ref v_fecha, new DateTime(2025, 6, 1), new DateTime(2026, 3, 15));
            Assert.Equal(new DateTime(2026, 3, 15), v_fecha);

            // Without limits, the year box moves the calendar.
            v_fecha = new DateTime(2024, 2, 29);
            Dialogos.AlMostrar(p_form =>
            {
                Dialogos.Controles<NumericUpDown>(p_form).Single().Value = 2023;
                Dialogos.Boton(p_form, "Aceptar").PerformClick();
            });
            Assert.Equal(DialogResult.OK, FormularioFecha.Abrir(ref v_fecha));
            // 29 February 2024 moved to 2023, which is not a leap year, becomes 28 February.
            Assert.Equal(new DateTime(2023, 2, 28), v_fecha);

            // Any year of the calendar opens, such as a birth date.
            v_fecha = new DateTime(1940, 5, 3);
            Dialogos.Pulsar("Aceptar");
            Assert.Equal(DialogResult.OK, FormularioFecha.Abrir(ref v_fecha));
            // Without limits, a 1940 date opens and comes back unchanged.
            Assert.Equal(new DateTime(1940, 5, 3), v_fecha);
        }
    }
}
