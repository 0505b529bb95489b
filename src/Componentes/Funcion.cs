/*
 * Turns a caller's SQL-building lambda of up to 63 typed arguments into a delegate that takes a
 * transaction plus those arguments. Each call runs the lambda to get SQL text. It then replaces
 * each @name marker that spells one of the lambda's parameters with that argument written as a SQL
 * literal, using the escaper registered for the parameter's declared type. The finished text goes
 * to an inner delegate obtained once from the CrearSql<TResultado> overload. The class also holds
 * per-provider type-descriptor tables, factory tables keyed by connection type (and OLE DB
 * provider), and a concurrent dictionary mapping a ClaveCache key to a Delegate.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Dalrazo.Rf.Componentes.Bd;
using Dalrazo.Rf.Componentes.Bd.Msdaora.Descriptores;
using Dalrazo.Rf.Componentes.Bd.OleDb;
using Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores;
using Dalrazo.Rf.Componentes.Bd.OracleClient;

namespace Dalrazo.Rf.Componentes
{
    public static partial class Funcion
    {
        /// <summary>
        /// Builds the inner executing delegate once, up front, and rebuilds and substitutes the SQL
        /// text on every call of the returned delegate. Only p_conexion is checked here; a missing
        /// p_config falls back to Config.Predeterminada before the inner delegate is requested.
        /// </summary>
        public static _Func<IDbTransaction, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10, TArg11, TArg12, TArg13, TArg14, TArg15, TArg16, TArg17, TArg18, TArg19, TArg20, TArg21, TArg22, TArg23, TArg24, TArg25, TArg26, TArg27, TArg28, TArg29, TArg30, TArg31, TArg32, TArg33, TArg34, TArg35, TArg36, TArg37, TArg38, TArg39, TArg40, TArg41, TArg42, TArg43, TArg44, TArg45, TArg46, TArg47, TArg48, TArg49, TArg50, TArg51, TArg52, TArg53, TArg54, TArg55, TArg56, TArg57, TArg58, TArg59, TArg60, TArg61, TArg62, TArg63, TResultado> CrearSql<TResultado, TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10, TArg11, TArg12, TArg13, TArg14, TArg15, TArg16, TArg17, TArg18, TArg19, TArg20, TArg21, TArg22, TArg23, TArg24, TArg25, TArg26, TArg27, TArg28, TArg29, TArg30, TArg31, TArg32, TArg33, TArg34, TArg35, TArg36, TArg37, TArg38, TArg39, TArg40, TArg41, TArg42, TArg43, TArg44, TArg45, TArg46, TArg47, TArg48, TArg49, TArg50, TArg51, TArg52, TArg53, TArg54, TArg55, TArg56, TArg57, TArg58, TArg59, TArg60, TArg61, TArg62, TArg63>(IDbConnection p_conexion, _Func<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10, TArg11, TArg12, TArg13, TArg14, TArg15, TArg16, TArg17, TArg18, TArg19, TArg20, TArg21, TArg22, TArg23, TArg24, TArg25, TArg26, TArg27, TArg28, TArg29, TArg30, TArg31, TArg32, TArg33, TArg34, TArg35, TArg36, TArg37, TArg38, TArg39, TArg40, TArg41, TArg42, TArg43, TArg44, TArg45, TArg46, TArg47, TArg48, TArg49, TArg50, TArg51, TArg52, TArg53, TArg54, TArg55, TArg56, TArg57, TArg58, TArg59, TArg60, TArg61, TArg62, TArg63, string> p_sql, Config p_config = null)
        {
            if (p_conexion == null) throw new ArgumentNullException(nameof(p_conexion));

            p_config = p_config ?? Config.Predeterminada;

            // IEnumerable<IDataRecord> is handled apart: the inner delegate is asked for
            // IProxyDataRecord rows and each is unwrapped afterwards, so callers see plain
            // records. Any other TResultado is used directly as the inner delegate's result type.
            if (typeof(TResultado) == typeof(IEnumerable<IDataRecord>))
            {
                // The requested delegate type is the same one cast to here, so the two must change
                // together or the cast fails.
                var v_delegado = (_Func<IDbTransaction, string, IEnumerable<IProxyDataRecord>>)CrearSql<IEnumerable<IProxyDataRecord>>(p_conexion, p_sql, typeof(_Func<IDbTransaction, string, IEnumerable<IProxyDataRecord>>), p_config);

                return (p_transaccion, p_arg1, p_arg2, p_arg3, p_arg4, p_arg5, p_arg6, p_arg7, p_arg8, p_arg9, p_arg10, p_arg11, p_arg12, p_arg13, p_arg14, p_arg15, p_arg16, p_arg17, p_arg18, p_arg19, p_arg20, p_arg21, p_arg22, p_arg23, p_arg24, p_arg25, p_arg26, p_arg27, p_arg28, p_arg29, p_arg30, p_arg31, p_arg32, p_arg33, p_arg34, p_arg35, p_arg36, p_arg37, p_arg38, p_arg39, p_arg40, p_arg41, p_arg42, p_arg43, p_arg44, p_arg45, p_arg46, p_arg47, p_arg48, p_arg49, p_arg50, p_arg51, p_arg52, p_arg53, p_arg54, p_arg55, p_arg56, p_arg57, p_arg58, p_arg59, p_arg60, p_arg61, p_arg62, p_arg63) =>
                {
                    // Parameter names come from the lambda's own declared parameters. Each @name
                    // in the SQL text must therefore spell a lambda parameter exactly, or it is
                    // left as it is.
                    var v_parametros = p_sql.Method.GetParameters();
                    // The lambda runs first, with the raw arguments, so text it builds by
                    // concatenating argument values goes into the SQL as is; only @name markers
                    // are turned into literals in the next step.
                    var v_sql = p_sql(p_arg1, p_arg2, p_arg3, p_arg4, p_arg5, p_arg6, p_arg7, p_arg8, p_arg9, p_arg10, p_arg11, p_arg12, p_arg13, p_arg14, p_arg15, p_arg16, p_arg17, p_arg18, p_arg19, p_arg20, p_arg21, p_arg22, p_arg23, p_arg24, p_arg25, p_arg26, p_arg27, p_arg28, p_arg29, p_arg30, p_arg31, p_arg32, p_arg33, p_arg34, p_arg35, p_arg36, p_arg37, p_arg38, p_arg39, p_arg40, p_arg41, p_arg42, p_arg43, p_arg44, p_arg45, p_arg46, p_arg47, p_arg48, p_arg49, p_arg50, p_arg51, p_arg52, p_arg53, p_arg54, p_arg55, p_arg56, p_arg57, p_arg58, p_arg59, p_arg60, p_arg61, p_arg62, p_arg63);
                    // Arguments are boxed into the params array in declaration order, which is
                    // also the order GetParameters reports, so a parameter's index is its value's
                    // index. Example: for (int id, string nom) with 7 and O'Brien, the text "where
                    // id = @id and nom = @nom" becomes "where id = " plus the numeric literal for
                    // 7 plus " and nom = 'O''Brien'".
                    v_sql = ResuelveParametros(v_sql, v_parametros, p_arg1, p_arg2, p_arg3, p_arg4, p_arg5, p_arg6, p_arg7, p_arg8, p_arg9, p_arg10, p_arg11, p_arg12, p_arg13, p_arg14, p_arg15, p_arg16, p_arg17, p_arg18, p_arg19, p_arg20, p_arg21, p_arg22, p_arg23, p_arg24, p_arg25, p_arg26, p_arg27, p_arg28, p_arg29, p_arg30, p_arg31, p_arg32, p_arg33, p_arg34, p_arg35, p_arg36, p_arg37, p_arg38, p_arg39, p_arg40, p_arg41, p_arg42, p_arg43, p_arg44, p_arg45, p_arg46, p_arg47, p_arg48, p_arg49, p_arg50, p_arg51, p_arg52, p_arg53, p_arg54, p_arg55, p_arg56, p_arg57, p_arg58, p_arg59, p_arg60, p_arg61, p_arg62, p_arg63);

                    // Select is deferred, so rows are unwrapped to DataRecord only as the caller
                    // enumerates, not when this delegate returns.
                    var v_resultado = v_delegado(p_transaccion, v_sql).Select(p => p.DataRecord);
                    // In this branch TResultado is exactly IEnumerable<IDataRecord>, which the
                    // Select result already is, so this cast succeeds.
                    return (TResultado)v_resultado;
                };
            }
            else
            {
                var v_delegado = (_Func<IDbTransaction, string, TResultado>)CrearSql<TResultado>(p_conexion, p_sql, typeof(_Func<IDbTransaction, string, TResultado>), p_config);

                // Same substitution steps as the IDataRecord branch; only the handling of the
                // result differs.
                return (p_transaccion, p_arg1, p_arg2, p_arg3, p_arg4, p_arg5, p_arg6, p_arg7, p_arg8, p_arg9, p_arg10, p_arg11, p_arg12, p_arg13, p_arg14, p_arg15, p_arg16, p_arg17, p_arg18, p_arg19, p_arg20, p_arg21, p_arg22, p_arg23, p_arg24, p_arg25, p_arg26, p_arg27, p_arg28, p_arg29, p_arg30, p_arg31, p_arg32, p_arg33, p_arg34, p_arg35, p_arg36, p_arg37, p_arg38, p_arg39, p_arg40, p_arg41, p_arg42, p_arg43, p_arg44, p_arg45, p_arg46, p_arg47, p_arg48, p_arg49, p_arg50, p_arg51, p_arg52, p_arg53, p_arg54, p_arg55, p_arg56, p_arg57, p_arg58, p_arg59, p_arg60, p_arg61, p_arg62, p_arg63) =>
                {
                    var v_parametros = p_sql.Method.GetParameters();
                    var v_sql = p_sql(p_arg1, p_arg2, p_arg3, p_arg4, p_arg5, p_arg6, p_arg7, p_arg8, p_arg9, p_arg10, p_arg11, p_arg12, p_arg13, p_arg14, p_arg15, p_arg16, p_arg17, p_arg18, p_arg19, p_arg20, p_arg21, p_arg22, p_arg23, p_arg24, p_arg25, p_arg26, p_arg27, p_arg28, p_arg29, p_arg30, p_arg31, p_arg32, p_arg33, p_arg34, p_arg35, p_arg36, p_arg37, p_arg38, p_arg39, p_arg40, p_arg41, p_arg42, p_arg43, p_arg44, p_arg45, p_arg46, p_arg47, p_arg48, p_arg49, p_arg50, p_arg51, p_arg52, p_arg53, p_arg54, p_arg55, p_arg56, p_arg57, p_arg58, p_arg59, p_arg60, p_arg61, p_arg62, p_arg63);
                    v_sql = ResuelveParametros(v_sql, v_parametros, p_arg1, p_arg2, p_arg3, p_arg4, p_arg5, p_arg6, p_arg7, p_arg8, p_arg9, p_arg10, p_arg11, p_arg12, p_arg13, p_arg14, p_arg15, p_arg16, p_arg17, p_arg18, p_arg19, p_arg20, p_arg21, p_arg22, p_arg23, p_arg24, p_arg25, p_arg26, p_arg27, p_arg28, p_arg29, p_arg30, p_arg31, p_arg32, p_arg33, p_arg34, p_arg35, p_arg36, p_arg37, p_arg38, p_arg39, p_arg40, p_arg41, p_arg42, p_arg43, p_arg44, p_arg45, p_arg46, p_arg47, p_arg48, p_arg49, p_arg50, p_arg51, p_arg52, p_arg53, p_arg54, p_arg55, p_arg56, p_arg57, p_arg58, p_arg59, p_arg60, p_arg61, p_arg62, p_arg63);

                    // The transaction is passed on without any check here, together with the fully
                    // substituted SQL.
                    var v_resultado = v_delegado(p_transaccion, v_sql);
                    return v_resultado;
                };
            }
        }

        /// <summary>
        /// Rewrites each regex match through a callback: the name after '@' is looked up among the
        /// lambda's parameters, and a hit is replaced by the escaped literal of the matching
        /// argument. Regex.Replace does not search replacement text again, so an '@' inside an
        /// inserted string value is never taken as a new marker.
        /// </summary>
        private static string ResuelveParametros(string p_sql, ParameterInfo[] p_parametros, params object[] p_args)
        {
            // Every '@' followed by a parameter's name is a marker, including one inside a quoted
            // literal. Any other '@', such as a lone one or a database link, stays as it is.
            var v_resultado = parametroNombradoSql.Replace(p_sql, p_coincidencia =>
            {
                // The lookup compares names case-sensitively. An unknown name yields -1.
                var v_indiceParametro = Array.FindIndex(p_parametros, p_parametro => p_parametro.Name == p_coincidencia.Groups[1].Value);
                // Because \w* is greedy, '@id2' is looked up as id2 and never as id, so a marker
                // run together with further letters, digits or underscores is left unchanged
                // unless some parameter has that whole name.
                if (v_indiceParametro < 0) return p_coincidencia.Value;
                var v_valor = p_args[v_indiceParametro];
                // The escaper is chosen by the parameter's declared type, not by the runtime type
                // of the value, so a parameter declared as object gets no match even when it holds
                // a string.
                var v_tipo = p_parametros[v_indiceParametro].ParameterType;
                // Types with no entry, such as bool, Guid or object, make the whole call throw
                // InvalidOperationException, but only when the SQL text actually names such a
                // parameter; unreferenced parameters of any type cause no error.
                if (escapaValorSql.TryGetValue(v_tipo, out var v_escapadorValorSql))
                    return v_escapadorValorSql(v_valor);
                else
                    throw new InvalidOperationException();
            });


            // SQL with no recognised marker comes back with the same content as it went in.
            return v_resultado;
        }

        /// <summary>
        /// Type descriptors for the MSDAORA.1 OLE DB provider. It lists the same CLR types as
        /// tiposOleDb and differs only in the string entry, which uses DescriptorMsdaoraString;
        /// bool, the signed and unsigned integer types, the floating types, decimal and DateTime
        /// each appear with their nullable form.
        /// </summary>
        private static readonly IDictionary<Type, IDescriptorTipo> tiposMsdaora = new Dictionary<Type, IDescriptorTipo>
        {
            { typeof(bool),              new DescriptorBoolean() },
            { typeof(short),             new DescriptorInt16() },
            { typeof(int),               new DescriptorInt32() },
            { typeof(long),              new DescriptorInt64() },
            { typeof(double),            new DescriptorDouble() },
            { typeof(float),             new DescriptorSingle() },
            { typeof(ushort),            new DescriptorUInt16() },
            { typeof(uint),              new DescriptorUInt32() },
            { typeof(ulong),             new DescriptorUInt64() },
            { typeof(decimal),           new DescriptorDecimal() },
            { typeof(DateTime),          new DescriptorDateTime() },
            { typeof(string),            new DescriptorMsdaoraString() },
            { typeof(bool?),             new DescriptorBooleanNulable() },
            { typeof(short?),            new DescriptorInt16Nulable() },
            { typeof(int?),              new DescriptorInt32Nulable() },
            { typeof(long?),             new DescriptorInt64Nulable() },
            { typeof(double?),           new DescriptorDoubleNulable() },
            { typeof(float?),            new DescriptorSingleNulable() },
            { typeof(ushort?),           new DescriptorUInt16Nulable() },
            { typeof(uint?),             new DescriptorUInt32Nulable() },
            { typeof(ulong?),            new DescriptorUInt64Nulable() },
            { typeof(decimal?),          new DescriptorDecimalNulable() },
            { typeof(DateTime?),         new DescriptorDateTimeNulable() }
        };

        /// <summary>
        /// Descriptor table shared by the OraOLEDB.Oracle provider and the managed Oracle client
        /// factory. Both descriptor tables must stay declared above the factory dictionaries:
        /// static field initializers run in textual order within a file, so moving them below would
        /// hand null tables to CrearFactoria and CrearFactoriaSql.
        /// </summary>
        private static readonly IDictionary<Type, IDescriptorTipo> tiposOleDb = new Dictionary<Type, IDescriptorTipo>
        {
            { typeof(bool),              new DescriptorBoolean() },
            { typeof(short),             new DescriptorInt16() },
            { typeof(int),               new DescriptorInt32() },
            { typeof(long),              new DescriptorInt64() },
            { typeof(double),            new DescriptorDouble() },
            { typeof(float),             new DescriptorSingle() },
            { typeof(ushort),            new DescriptorUInt16() },
            { typeof(uint),              new DescriptorUInt32() },
            { typeof(ulong),             new DescriptorUInt64() },
            { typeof(decimal),           new DescriptorDecimal() },
            { typeof(DateTime),          new DescriptorDateTime() },
            { typeof(string),            new DescriptorString() },
            { typeof(bool?),             new DescriptorBooleanNulable() },
            { typeof(short?),            new DescriptorInt16Nulable() },
            { typeof(int?),              new DescriptorInt32Nulable() },
            { typeof(long?),             new DescriptorInt64Nulable() },
            { typeof(double?),           new DescriptorDoubleNulable() },
            { typeof(float?),            new DescriptorSingleNulable() },
            { typeof(ushort?),           new DescriptorUInt16Nulable() },
            { typeof(uint?),             new DescriptorUInt32Nulable() },
            { typeof(ulong?),            new DescriptorUInt64Nulable() },
            { typeof(decimal?),          new DescriptorDecimalNulable() },
            { typeof(DateTime?),         new DescriptorDateTimeNulable() }
        };

        /// <summary>
        /// Factories that produce a Delegate from a delegate type and a Config. The key is the
        /// connection type's full name, with the OLE DB provider appended after a semicolon, and
        /// each factory is given the same key string it is stored under.
        /// </summary>
        private static Dictionary<string, Func<Type, Config, Delegate>> factoriasMetodos = new Dictionary<string, Func<Type, Config, Delegate>>()
        {
            { "System.Data.OleDb.OleDbConnection;MSDAORA.1", FactoriaMetodosOleDb.CrearFactoria(tiposMsdaora, "System.Data.OleDb.OleDbConnection;MSDAORA.1") },
            { "System.Data.OleDb.OleDbConnection;OraOLEDB.Oracle", FactoriaMetodosOleDb.CrearFactoria(tiposOleDb, "System.Data.OleDb.OleDbConnection;OraOLEDB.Oracle") },
            { "Oracle.ManagedDataAccess.Client.OracleConnection", FactoriaMetodosOracleClient.CrearFactoria(tiposOleDb, "Oracle.ManagedDataAccess.Client.OracleConnection") },
        };

        /// <summary>
        /// Lists the same three keys as factoriasMetodos, but these factories also take a Delegate
        /// argument in addition to the delegate type and Config.
        /// </summary>
        private static Dictionary<string, Func<Delegate, Type, Config, Delegate>> factoriasMetodosSql = new Dictionary<string, Func<Delegate, Type, Config, Delegate>>()
        {
            { "System.Data.OleDb.OleDbConnection;MSDAORA.1", FactoriaMetodosOleDb.CrearFactoriaSql(tiposMsdaora, "System.Data.OleDb.OleDbConnection;MSDAORA.1") },
            { "System.Data.OleDb.OleDbConnection;OraOLEDB.Oracle", FactoriaMetodosOleDb.CrearFactoriaSql(tiposOleDb, "System.Data.OleDb.OleDbConnection;OraOLEDB.Oracle") },
            { "Oracle.ManagedDataAccess.Client.OracleConnection", FactoriaMetodosOracleClient.CrearFactoriaSql(tiposOleDb, "Oracle.ManagedDataAccess.Client.OracleConnection") },
        };

        private partial struct ClaveCache
        {
            /// <summary>
            /// Key for cache, made of the connection kind as a string, the requested delegate type
            /// and the Traza flag.
            /// </summary>
            public string TipoConexion;
            public Type TipoDelegado;
            public bool Traza;
        }

        /// <summary>
        /// ConcurrentDictionary lets several threads read and add entries without a lock around the
        /// dictionary.
        /// </summary>
        private static ConcurrentDictionary<ClaveCache, Delegate> cache = new ConcurrentDictionary<ClaveCache, Delegate>();

        /// <summary>
        /// Renders an argument as a SQL literal by its declared type. Numeric types go through
        /// EscapaValorNumerico. DateTime becomes quoted dd/MM/yyyy HH:mm:ss text formatted with the
        /// invariant culture, so fractional seconds are dropped. A null DateTime? or null string
        /// gives the bare word null. A string has each single quote doubled, so O'Brien becomes
        /// 'O''Brien'. Each lambda unboxes with its exact key type, which holds because the key is
        /// the parameter's declared type and the value came from that parameter.
        /// </summary>
        private static readonly IDictionary<Type, Func<object, string>> escapaValorSql = new Dictionary<Type, Func<object, string>>
        {
            { typeof(byte),   p_valor => EscapaValorNumerico((byte)p_valor) },
            { typeof(sbyte),  p_valor => EscapaValorNumerico((sbyte)p_valor) },
            { typeof(short),  p_valor => EscapaValorNumerico((short)p_valor) },
            { typeof(ushort), p_valor => EscapaValorNumerico((ushort)p_valor) },
            { typeof(int),    p_valor => EscapaValorNumerico((int)p_valor) },
            { typeof(uint),   p_valor => EscapaValorNumerico((uint)p_valor) },
            { typeof(long),   p_valor => EscapaValorNumerico((long)p_valor) },
            { typeof(ulong),  p_valor => EscapaValorNumerico((ulong)p_valor) },
            { typeof(decimal),p_valor => EscapaValorNumerico((decimal)p_valor) },
            { typeof(float),  p_valor => EscapaValorNumerico((float)p_valor) },
            { typeof(double), p_valor => EscapaValorNumerico((double)p_valor) },
            { typeof(DateTime), p_valor => string.Format(System.Globalization.CultureInfo.InvariantCulture, "'{0:dd/MM/yyyy HH:mm:ss}'", (DateTime)p_valor) },

            { typeof(byte?),    p_valor => EscapaValorNumerico((byte?)p_valor) },
            { typeof(sbyte?),   p_valor => EscapaValorNumerico((sbyte?)p_valor) },
            { typeof(short?),   p_valor => EscapaValorNumerico((short?)p_valor) },
            { typeof(ushort?),  p_valor => EscapaValorNumerico((ushort?)p_valor) },
            { typeof(int?),     p_valor => EscapaValorNumerico((int?)p_valor) },
            { typeof(uint?),    p_valor => EscapaValorNumerico((uint?)p_valor) },
            { typeof(long?),    p_valor => EscapaValorNumerico((long?)p_valor) },
            { typeof(ulong?),   p_valor => EscapaValorNumerico((ulong?)p_valor) },
            { typeof(decimal?), p_valor => EscapaValorNumerico((decimal?)p_valor) },
            { typeof(float?),   p_valor => EscapaValorNumerico((float?)p_valor) },
            { typeof(double?),  p_valor => EscapaValorNumerico((double?)p_valor) },
            { typeof(DateTime?),p_valor => ((DateTime?)p_valor).HasValue ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "'{0:dd/MM/yyyy HH:mm:ss}'", ((DateTime?)p_valor).Value) : "null" },

            { typeof(string),   p_valor => p_valor == null ? "null" : "'" + ((string)p_valor).Replace("'", "''") + "'" }
        };

        /// <summary>
        /// Matches '@' plus any run of letters, digits and underscores, captured in group 1; the
        /// run may be empty. Nothing is required before the '@', so a marker is recognised even
        /// directly after other characters.
        /// </summary>
        private static readonly Regex parametroNombradoSql = new Regex(@"@(\w*)");
    }
}
