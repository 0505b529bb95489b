using System;
using System.Windows.Forms;
using Dalrazo.Rf;
using Dalrazo.Rf.Componentes;

namespace Dalrazo.Rf.Ejemplo
{
    /// <summary>
    /// A caller of the library: takes the launcher's arguments (for example pantalla=240*320
    /// ajustar=si), asks a question and lets the user pick a date.
    /// </summary>
    internal static class Programa
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Entorno.Argumentos = new ArgumentosOracle(args);

            DialogResult respuesta = CuadroMensaje.Abrir("¿Registrar la entrada de hoy?", BotonCuadroMensaje.Si | BotonCuadroMensaje.No);
            Console.WriteLine("Respuesta: {0}", respuesta);

            DateTime fecha = DateTime.Today;
            DialogResult resultadoFecha = FormularioFecha.Abrir(ref fecha, DateTime.Today.AddMonths(-6), DateTime.Today.AddMonths(6));
            Console.WriteLine("Fecha: {0:dd/MM/yyyy} ({1})", fecha, resultadoFecha);
        }
    }
}
