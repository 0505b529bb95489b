/*
 * Integration tests for the database helpers. Each test builds the schema PKG from scratch, with
 * the table ARTICULOS, four rows and four routines, and opens a transaction on its own connection.
 * It then has Funcion.CrearSql or Funcion.Crear turn SQL text or a delegate type into a callable
 * function and checks the values that come back. xUnit makes a new instance for each test, so the
 * constructor and Dispose run around every test and no data carries over. The last test checks
 * OleDbCommandExtensions turning named markers into positional ones.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Dalrazo.Rf.Componentes;
using Dalrazo.Rf.Componentes.Bd.OleDb;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace Dalrazo.Rf.Tests
{
    /// <summary>
    /// The parameters after the transaction follow the procedure's IN, IN, OUT, INOUT list in
    /// order, with out and ref standing for the OUT and INOUT slots.
    /// </summary>
    [Nombre("PKG.CALCULAR_PRECIO")]
    public delegate void CalcularPrecio(IDbTransaction p_transaccion, string p_codigo, int p_unidades, out decimal p_total, ref decimal p_descuento);

    /// <summary>
    /// The int return matches the RETURNS INT of the function created in the constructor.
    /// </summary>
    [Nombre("PKG.STOCK")]
    public delegate int Stock(IDbTransaction p_transaccion, string p_codigo);

    /// <summary>
    /// Each IFilaLote row carries the CODIGO and CANTIDAD columns that the procedure selects.
    /// </summary>
    [Nombre("PKG.ARTICULOS_LOTE")]
    public delegate IEnumerable<IFilaLote> ArticulosLote(IDbTransaction p_transaccion, int p_lote);

    /// <summary>
    /// This delegate has no Nombre attribute, and the procedure of the same name created in the
    /// constructor only raises an error.
    /// </summary>
    public delegate void FALLAR(IDbTransaction p_transaccion);

    public interface IFilaLote
    {
        string Codigo { get; }
        int Cantidad { get; }
    }

    /// <summary>
    /// The properties follow the six columns of the first test's SELECT. Lote is nullable because
    /// the LOTE column is, and PR02 has NULL there.
    /// </summary>
    public interface IArticuloFila
    {
        string Codigo { get; }
        string Descripcion { get; }
        int Cantidad { get; }
        decimal Precio { get; }
        DateTime Alta { get; }
        int? Lote { get; }
    }

    /// <summary>
    /// Needs the MariaDB server that tests/ejecutar.sh starts (setting "conexion"), reached through
    /// the Oracle stand-in; the schema PKG is made anew for each test.
    /// </summary>
    public class BdTests : IDisposable
    {
        /// <summary>
        /// The connection string is read from the "conexion" app setting. The connection stays open
        /// from the constructor until Dispose.
        /// </summary>
        private readonly OracleConnection conexion = new OracleConnection(ConfigurationManager.AppSettings["conexion"]);
        /// <summary>
        /// The transaction begins only after all the DDL and inserts, so the rollback in Dispose
        /// undoes only what a test does itself.
        /// </summary>
        private readonly OracleTransaction transaccion;

        private void Ejecutar(string p_sql, params object[] p_valores)
        {
            var v_comando = conexion.CreateCommand();
            v_comando.CommandText = p_sql;
            for (int i = 0; i < p_valores.Length; i++)
            {
                var v_parametro = v_comando.CreateParameter();
                v_parametro.ParameterName = "@v" + i;
                v_parametro.Value = p_valores[i] ?? DBNull.Value;
                v_comando.Parameters.Add(v_parametro);
            }
            v_comando.ExecuteNonQuery();
        }

        public BdTests()
        {
            conexion.Open();
            // Dropping and recreating the database means every test starts from the same four rows
            // and routines, whatever a previous run left behind.
            Ejecutar("DROP DATABASE IF EXISTS PKG");
            Ejecutar("CREATE DATABASE PKG");
            Ejecutar("CREATE TABLE PKG.ARTICULOS (CODIGO VARCHAR(20), DESCRIPCION VARCHAR(60), CANTIDAD INT, PRECIO DECIMAL(10,2), ALTA DATETIME, LOTE INT NULL)");
            // MZ01 and UV03 are in lot 7, KW04 is in lot 8 and PR02 has no lot. PR02's description
            // contains quotes, so the queries can show that values travel as data.
            foreach (var v_fila in new object[][]
            {
                new object[] { "MZ01", "Manzana", 40, 1.25m, new DateTime(2026, 12, 1), 7 },
                new object[] { "PR02", "Pera 'conferencia'", 3, 2.10m, new DateTime(2026, 12, 3), null },
                new object[] { "UV03", "Uva", 12, 3.40m, new DateTime(2026, 12, 5), 7 },
                new object[] { "KW04", "Kiwi", 50, 9.99m, new DateTime(2026, 12, 7), 8 }
            })
                Ejecutar("INSERT INTO PKG.ARTICULOS VALUES (@v0, @v1, @v2, @v3, @v4, @v5)", v_fila);
            // The total is PRECIO × p_unidades − p_descuento, and p_descuento is then doubled. For
            // example, UV03 with 4 units and 1.5 gives 3.40 × 4 − 1.5 = 12.10, and the discount
            // comes back as 3.0.
            Ejecutar(@"CREATE PROCEDURE PKG.CALCULAR_PRECIO(IN p_codigo VARCHAR(20), IN p_unidades INT, OUT p_total DECIMAL(10,2), INOUT p_descuento DECIMAL(10,2))
                BEGIN
                    SELECT PRECIO * p_unidades - p_descuento INTO p_total FROM PKG.ARTICULOS WHERE CODIGO = p_codigo;
                    SET p_descuento = p_descuento * 2;
                END");
            Ejecutar("CREATE FUNCTION PKG.STOCK(p_codigo VARCHAR(20)) RETURNS INT READS SQL DATA RETURN (SELECT CANTIDAD FROM PKG.ARTICULOS WHERE CODIGO = p_codigo)");
            // The procedure returns its rows as a result set ordered by CODIGO, not through OUT
            // parameters.
            Ejecutar("CREATE PROCEDURE PKG.ARTICULOS_LOTE(IN p_lote INT) SELECT CODIGO, CANTIDAD FROM PKG.ARTICULOS WHERE LOTE = p_lote ORDER BY CODIGO");
            // SQLSTATE 45000 raises a user error carrying 'Sin stock', which the exception message
            // should contain.
            Ejecutar("CREATE PROCEDURE PKG.FALLAR() SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sin stock'");
            // This makes PKG the connection's default database, so names without a schema resolve
            // there.
            Ejecutar("USE PKG");
            transaccion = conexion.BeginTransaction();
        }

        public void Dispose()
        {
            // The rollback has to come before Dispose, while the connection is still open.
            transaccion.Rollback();
            conexion.Dispose();
        }

        [Fact]
        public void LaConsultaDevuelveFilasTipadasConLosValoresComoDatos()
        {
            // The first five lambda parameter names match the @ markers in the text. The remaining
            // slots, typed object, are unused and passed null below.
            var v_consulta = Funcion.CrearSql<IEnumerable<IArticuloFila>, string, int, decimal, DateTime, int?, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object>(conexion,
                (descripcion, cantidad, precio, alta, lote, a6, a7, a8, a9, a10, a11, a12, a13, a14, a15, a16, a17, a18, a19, a20, a21, a22, a23, a24, a25, a26, a27, a28, a29, a30, a31, a32, a33, a34, a35, a36, a37, a38, a39, a40, a41, a42, a43, a44, a45, a46, a47, a48, a49, a50, a51, a52, a53, a54, a55, a56, a57, a58, a59, a60, a61, a62, a63) =>
                    "SELECT CODIGO, DESCRIPCION, CANTIDAD, PRECIO, ALTA, LOTE FROM PKG.ARTICULOS " +
                    "WHERE (DESCRIPCION = @descripcion OR CANTIDAD >= @cantidad) AND PRECIO <= @precio " +
                    "AND ALTA >= STR_TO_DATE(@alta, '%d/%m/%Y %H:%i:%s') AND (LOTE = @lote OR @lote IS NULL) ORDER BY CODIGO");

            // The date literal keeps its slashes and colons under a culture that separates otherwise.
            var v_cultura = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            List<IArticuloFila> v_filas;
            try
            {
                // The calls return two rows. PR02 matches on DESCRIPCION and UV03 on CANTIDAD 12
                // >= 12. MZ01 fails the ALTA bound and KW04 fails PRECIO 9.99 > 5. A null lote
                // leaves LOTE unfiltered.
                v_filas = v_consulta(transaccion, "Pera 'conferencia'", 12, 5m, new DateTime(2026, 12, 2), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null).ToList();
            }
            finally
            {
                // The thread culture is restored in finally, so a failing call cannot leave de-DE
                // set for later tests on the thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = v_cultura;
            }
            Assert.Equal(new[] { "PR02", "UV03" }, v_filas.Select(p => p.Codigo));
            Assert.Equal("Pera 'conferencia'", v_filas[0].Descripcion);
            Assert.Equal(3, v_filas[0].Cantidad);
            Assert.Equal(2.10m, v_filas[0].Precio);
            Assert.Equal(new DateTime(2026, 12, 3), v_filas[0].Alta);
            // A NULL column arrives as null in the int? property.
            Assert.Null(v_filas[0].Lote);
            Assert.Equal(7, v_filas[1].Lote);

            // The literal 'rf@almacen' contains an @ inside quotes, and the result should be
            // unaffected by it.
            var v_registros = Funcion.CrearSql<IEnumerable<IDataRecord>, string, int, decimal, DateTime, int?, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object, object>(conexion,
                (descripcion, cantidad, precio, alta, lote, a6, a7, a8, a9, a10, a11, a12, a13, a14, a15, a16, a17, a18, a19, a20, a21, a22, a23, a24, a25, a26, a27, a28, a29, a30, a31, a32, a33, a34, a35, a36, a37, a38, a39, a40, a41, a42, a43, a44, a45, a46, a47, a48, a49, a50, a51, a52, a53, a54, a55, a56, a57, a58, a59, a60, a61, a62, a63) => "SELECT CODIGO FROM PKG.ARTICULOS WHERE LOTE = @lote AND DESCRIPCION <> @descripcion AND DESCRIPCION <> 'rf@almacen' ORDER BY CODIGO");
            // If "x' OR '1'='1" were spliced into the text it would change the WHERE clause.
            // Passed as a value it matches no description, so only the two lot-7 rows come back.
            Assert.Equal(new[] { "MZ01", "UV03" }, v_registros(transaccion, "x' OR '1'='1", 0, 0m, DateTime.MinValue, 7, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null).Select(p => p.GetString(0)).ToList());
        }

        [Fact]
        public void ElProcedimientoDevuelveSusSalidasYLaFuncionSuValor()
        {
            decimal v_total, v_descuento = 1.5m;
            // The OUT and INOUT values are copied back into v_total and v_descuento after the call
            // (12.10 and 3.0, as traced at the procedure).
            Funcion.Crear<CalcularPrecio>(conexion)(transaccion, "UV03", 4, out v_total, ref v_descuento);
            Assert.Equal(12.10m, v_total);
            Assert.Equal(3.0m, v_descuento);

            Assert.Equal(50, Funcion.Crear<Stock>(conexion)(transaccion, "KW04"));

            // The call passes a Config with Traza off, and the lot-7 rows still come back in code
            // order.
            var v_filas = Funcion.Crear<ArticulosLote>(conexion, new Funcion.Config { Traza = false })(transaccion, 7).ToList();
            Assert.Equal(new[] { "MZ01:40", "UV03:12" }, v_filas.Select(p => p.Codigo + ":" + p.Cantidad));

            // ThrowsAny accepts any exception type, because the provider decides which type the
            // SIGNAL becomes.
            var v_error = Assert.ThrowsAny<Exception>(() => Funcion.Crear<FALLAR>(conexion)(transaccion));
            Assert.Contains("Sin stock", v_error.Message);
        }

        [Fact]
        public void LosParametrosConNombrePasanAPosicionales()
        {
            var v_comando = conexion.CreateCommand();
            v_comando.CommandText = "SELECT @a + @b * @a, @c";
            foreach (var v_par in new[] { Tuple.Create("a", 2), Tuple.Create("b", 5) })
            {
                var v_parametro = v_comando.CreateParameter();
                v_parametro.ParameterName = v_par.Item1;
                v_parametro.Value = v_par.Item2;
                v_comando.Parameters.Add(v_parametro);
            }
            // Each occurrence of a known name becomes ? and gets its own parameter, in order of
            // appearance, so @a twice yields two parameters.
            OleDbCommandExtensions.ConvertNamedParametersToPositionalParameters(v_comando);
            // A name with no parameter, such as @c, is not a marker and stays as it is.
            Assert.Equal("SELECT ? + ? * ?, @c", v_comando.CommandText);
            // The values follow the markers left to right, so @a, @b, @a gives 2, 5, 2.
            Assert.Equal(new object[] { 2, 5, 2 }, v_comando.Parameters.Cast<IDataParameter>().Select(p => p.Value));
            // The new parameters are renamed @parameter0 and up by position.
            Assert.Equal(new[] { "@parameter0", "@parameter1", "@parameter2" }, v_comando.Parameters.Cast<IDataParameter>().Select(p => p.ParameterName));
        }
    }
}
