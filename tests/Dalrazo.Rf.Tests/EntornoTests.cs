/*
 * Tests what Entorno and BuscadorArticulos load from assemblies. This covers the default article
 * finder, which matches codes by the company's equivalence type, and a finder swapped in from this
 * test assembly. It also covers modules found along Entorno.Rutas and run, and the screen,
 * resolution and font settings read from the launch arguments. The constructor builds a context
 * with two articles and puts a missing folder ahead of the test folder in Rutas. Dispose restores
 * the default finder and clears the shared static settings; xUnit creates and disposes an instance
 * for each test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dalrazo.Datos;
using Dalrazo.Datos.Entidades;
using Dalrazo.Rf.Componentes;
using Xunit;

namespace Dalrazo.Rf.Tests
{
    public class EntornoTests : IDisposable
    {
        /// <summary>
        /// This assembly's folder and file name; it also holds ModuloPrueba and
        /// BuscadorPorDescripcion for loading.
        /// </summary>
        private static readonly string carpeta = Path.GetDirectoryName(typeof(EntornoTests).Assembly.Location);
        private static readonly string ensamblado = Path.GetFileName(typeof(EntornoTests).Assembly.Location);
        private readonly Grupo grupo = new Grupo { Codigo = "G1" };
        private readonly Empresa empresa;
        private readonly Contexto contexto = new Contexto();

        public EntornoTests()
        {
            empresa = new Empresa { Codigo = "01", Grupo = grupo };
            // Sets PDA_CODIF_EQUIV_ART to "EAN" for group G1 and company 01; the default finder
            // then accepts only EAN equivalences, so the DUN code is not found.
            contexto.Param_pkg.Establecer("G1", "01", "PDA_CODIF_EQUIV_ART", "EAN");
            var v_manzana = new Articulo { Grupo = grupo, Codigo = "MZ01", Descripcion = "Manzana" };
            v_manzana.Equivalencias["8412345678905"] = "EAN";
            v_manzana.Equivalencias["DUN-77"] = "DUN";
            var v_pera = new Articulo { Grupo = grupo, Codigo = "PR02", Descripcion = "Pera", Activo = false };
            v_pera.Equivalencias["8411111111113"] = "EAN";
            contexto.Articulos.Add(v_manzana);
            contexto.Articulos.Add(v_pera);
            // The first path does not exist, so lookups must pass over it and find files in the
            // second.
            Entorno.Rutas = new[] { Path.Combine(carpeta, "no-existe"), carpeta };
        }

        public void Dispose()
        {
            // Puts back the finder from Dalrazo.Rf.dll, since CargarBuscador replaces the finder
            // used by every later lookup.
            BuscadorArticulos.CargarBuscador("Dalrazo.Rf.dll");
            Entorno.Rutas = null;
            Entorno.Argumentos = new ArgumentosOracle(new string[0]);
            Entorno.Pantalla = null;
            Entorno.Resolucion = null;
        }

        [Fact]
        public void ElBuscadorPredeterminadoUsaLaEquivalenciaDeLaEmpresa()
        {
            Articulo v_articulo;
            Assert.True(BuscadorArticulos.ObtenerArticulo(contexto, empresa, "8412345678905", out v_articulo));
            Assert.Equal("MZ01", v_articulo.Codigo);
            // Either the context or a Conector wrapping it is accepted, and the article's own code
            // matches as well as its EAN.
            Assert.True(BuscadorArticulos.ObtenerArticulo(new Conector(contexto), empresa, "MZ01", out v_articulo));
            // A code of another equivalence type, an inactive article and an unknown code are not found.
            Assert.False(BuscadorArticulos.ObtenerArticulo(contexto, empresa, "DUN-77", out v_articulo));
            Assert.False(BuscadorArticulos.ObtenerArticulo(new Conector(contexto), empresa, "8411111111113", out v_articulo));
            // A failed lookup leaves the out argument null.
            Assert.Null(v_articulo);
            // Todos also finds the inactive one.
            Assert.True(BuscadorArticulos.ObtenerArticuloTodos(new Conector(contexto), empresa, "8411111111113", out v_articulo));
            Assert.Equal("PR02", v_articulo.Codigo);
        }

        [Fact]
        public void CargarBuscadorTomaElBuscadorDeUnEnsamblado()
        {
            Articulo v_articulo;
            // Loads BuscadorPorDescripcion from this assembly, so lookups now match descriptions
            // rather than codes.
            BuscadorArticulos.CargarBuscador(ensamblado);
            Assert.True(BuscadorArticulos.ObtenerArticulo(contexto, empresa, "Manzana", out v_articulo));
            Assert.Equal("MZ01", v_articulo.Codigo);
            // Pera is inactive, so only ObtenerArticuloTodos finds it.
            Assert.False(BuscadorArticulos.ObtenerArticulo(new Conector(contexto), empresa, "Pera", out v_articulo));
            Assert.True(BuscadorArticulos.ObtenerArticuloTodos(contexto, empresa, "Pera", out v_articulo));

            // A missing assembly keeps the finder in place.
            Assert.Throws<Exception>(() => BuscadorArticulos.CargarBuscador("NoExiste.dll"));
            // Still found by description, so the finder from this assembly stayed in place after
            // the failed load.
            Assert.True(BuscadorArticulos.ObtenerArticulo(contexto, empresa, "Manzana", out v_articulo));
        }

        [Fact]
        public void LosModulosSeCarganDeLasRutasYSeEjecutan()
        {
            // The missing first path is skipped and the full path in the test folder comes back.
            Assert.Equal(Path.Combine(carpeta, ensamblado), Entorno.BuscarFichero(ensamblado));

            // ModuloPrueba records the name and the company code, giving "Entradas/01".
            Entorno.CargarModulo(ensamblado).Ejecutar(new Conector(contexto), "Entradas", null, empresa, null);
            Assert.Equal("Entradas/01", ModuloPrueba.Ejecutado);

            // CargarModulo2's object is cast to IModulo2, whose Ejecutar also takes a warehouse
            // and a parameter dictionary.
            var v_modulo2 = (IModulo2)Entorno.CargarModulo2(ensamblado);
            v_modulo2.Ejecutar(new Conector(contexto), "Salidas", null, empresa, new Almacen { Codigo = "A1" }, new Dictionary<string, object> { { "turno", 2 } });
            // Built from the name, the warehouse code and the turno parameter: "Salidas/A1/2".
            Assert.Equal("Salidas/A1/2", ModuloPrueba.Ejecutado);

            // CargarTipo returns an instance of the type in the assembly that implements the
            // requested interface.
            Assert.IsType<BuscadorPorDescripcion>(Entorno.CargarTipo<IBuscadorArticulos>(ensamblado));
            // An assembly without modules gives none.
            Assert.Null(Entorno.CargarModulo("Dalrazo.Datos.dll"));

            // A file found on no path produces this message about a missing configuration file,
            // and the test pins that wording.
            var v_error = Assert.Throws<Exception>(() => Entorno.CargarModulo("NoExiste.dll"));
            Assert.Equal("Falta especificar el fichero de configuración", v_error.Message);
        }

        [Theory]
        [InlineData("pantalla=240*320", 240, 320, false)]
        [InlineData("pantalla=maximizado", null, null, true)]
        [InlineData("pantalla=240x320", null, null, false)]
        [InlineData("pantalla=ancho*320", null, null, false)]
        public void LaPantallaDaLaResolucion(string p_argumento, int? p_ancho, int? p_alto, bool p_maximizar)
        {
            // usuario sits beside pantalla to check plain argument lookup: a present key gives its
            // value, and an absent one such as clave gives null.
            Entorno.Argumentos = new ArgumentosOracle(new[] { "usuario=almacen", p_argumento });
            // Only two integers joined by * give a resolution: 240*320 gives 240 by 320, while
            // maximizado, an x separator or a non-numeric width give null.
            Assert.Equal(p_ancho.HasValue ? new Size(p_ancho.Value, p_alto.Value) : (Size?)null, Entorno.Resolucion);
            Assert.Equal(p_maximizar, Entorno.MaximizarPantalla);
            // Pantalla is the raw text after the nine characters of "pantalla=", whatever its
            // form.
            Assert.Equal(p_argumento.Substring(9), Entorno.Pantalla);
            // With no ajustar argument, font adjusting stays off.
            Assert.False(Entorno.AjustarFuente);
            Assert.Equal("almacen", Entorno.Argumentos["usuario"]);
            Assert.Null(Entorno.Argumentos["clave"]);
        }

        [Fact]
        public void AjustarEscalaLaLetraDeLosDialogos()
        {
            // Upper-case SI turns adjusting on, as lower-case si does in CuadroMensajeTests.
            Entorno.Argumentos = new ArgumentosOracle(new[] { "pantalla=480*800", "ajustar=SI" });
            Assert.True(Entorno.AjustarFuente);
            float v_tamano = 0;
            Dialogos.AlMostrar(p_form => { v_tamano = p_form.Font.Size; Dialogos.Boton(p_form, "Aceptar").PerformClick(); });
            CuadroMensaje.Abrir("Hola");
            // With these arguments the dialog font is twice the system message box font, compared
            // to 2 decimal places.
            Assert.Equal(SystemFonts.MessageBoxFont.Size * 2, v_tamano, 2);
        }
    }
}
