using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;

namespace Dalrazo.Rf.Componentes
{
    public static partial class Funcion
    {
        public class Config
        {
            /// <summary>The configuration used when none is given: calls are traced.</summary>
            public static Config Predeterminada { get; } = new Config { Traza = true };

            /// <summary>Writes each call, its arguments, rows and results to Trace.</summary>
            public bool Traza { get; set; }
        }

        /// <summary>
        /// A row read as the live record of the reader, valid until the next row is read.
        /// </summary>
        public interface IProxyDataRecord
        {
            IDataRecord DataRecord { get; }
        }

        /// <summary>
        /// Builds a function that calls the stored procedure or function named by the delegate
        /// type's NombreAttribute, or by the type's name. Its first parameter is the transaction;
        /// the rest are the procedure's arguments, in order (out and ref for output ones), and an
        /// IEnumerable result reads the rows of the procedure's ref cursor.
        /// </summary>
        public static TDelegado Crear<TDelegado>(IDbConnection p_conexion, Config p_config = null) where TDelegado : class
        {
            if (p_conexion == null) throw new ArgumentNullException(nameof(p_conexion));
            p_config = p_config ?? Config.Predeterminada;
            string v_tipoConexion = TipoConexion(p_conexion);
            var v_clave = new ClaveCache { TipoConexion = v_tipoConexion, TipoDelegado = typeof(TDelegado), Traza = p_config.Traza };
            return (TDelegado)(object)cache.GetOrAdd(v_clave, p_clave => factoriasMetodos[v_tipoConexion](typeof(TDelegado), p_config));
        }

        private static Delegate CrearSql<TResultado>(IDbConnection p_conexion, Delegate p_sql, Type p_tipoDelegado, Config p_config)
        {
            string v_tipoConexion = TipoConexion(p_conexion);
            var v_clave = new ClaveCache { TipoConexion = v_tipoConexion, TipoDelegado = p_tipoDelegado, Traza = p_config.Traza };
            return cache.GetOrAdd(v_clave, p_clave => factoriasMetodosSql[v_tipoConexion](p_sql, p_tipoDelegado, p_config));
        }

        /// <summary>
        /// The key of the factories: the connection's type name, and for OLE DB also its provider.
        /// </summary>
        private static string TipoConexion(IDbConnection p_conexion)
        {
            var v_oleDb = p_conexion as OleDbConnection;
            return v_oleDb == null ? p_conexion.GetType().FullName : p_conexion.GetType().FullName + ";" + v_oleDb.Provider;
        }

        private static string EscapaValorNumerico<T>(T p_valor) where T : struct, IFormattable
        {
            return p_valor.ToString(null, CultureInfo.InvariantCulture);
        }

        private static string EscapaValorNumerico<T>(T? p_valor) where T : struct, IFormattable
        {
            return p_valor.HasValue ? EscapaValorNumerico(p_valor.Value) : "null";
        }
    }

    /// <summary>
    /// The name of the stored procedure or function that a delegate type calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Delegate)]
    public class NombreAttribute : Attribute
    {
        public NombreAttribute(string p_nombre)
        {
            Nombre = p_nombre;
        }

        public string Nombre { get; private set; }
    }

    /// <summary>
    /// Size of a parameter in the database: length of a text, precision and scale of a number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class SizeAttribute : Attribute
    {
        public int StringLength { get; set; }

        public int NumericPrecision { get; set; }

        public int NumericScale { get; set; }
    }

    /// <summary>
    /// An error of the database while a generated function ran, with the function's name.
    /// </summary>
    public class DalrazoException : Exception
    {
        public DalrazoException(string p_mensaje, string p_funcion)
            : base(p_mensaje)
        {
            Funcion = p_funcion;
        }

        public string Funcion { get; private set; }
    }
}
