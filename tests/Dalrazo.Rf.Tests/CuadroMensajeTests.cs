using System.Windows.Forms;
using Xunit;

namespace Dalrazo.Rf.Tests
{
    public class CuadroMensajeTests
    {
        [Fact]
        public void LosBotonesDeBanderaYLosPersonalizadosDevuelvenLoPulsado()
        {
            Dialogos.Pulsar("No");
            Assert.Equal(DialogResult.No, CuadroMensaje.Abrir("¿Seguimos?", BotonCuadroMensaje.Si | BotonCuadroMensaje.No));

            Dialogos.Pulsar("Palé");
            Assert.Equal(2, CuadroMensaje.Abrir("¿Qué etiqueta?", "Caja", "Palé", "Ninguna"));
        }
    }
}
