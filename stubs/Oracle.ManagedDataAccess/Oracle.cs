// Stand-in for Oracle.ManagedDataAccess, the Oracle client, whose database cannot be had here.
// Only the members that Dalrazo.Rf's generated functions and their callers use. It hands every
// call on to MySqlConnector against MariaDB: a procedure PKG.PROC is MariaDB's PKG.PROC, its
// parameters are bound by position as Oracle binds them by default, and a RefCursor output is
// the result set that the procedure returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using MySqlConnector;
using Oracle.ManagedDataAccess.Types;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        RefCursor = 121
    }

    public sealed class OracleConnection : DbConnection
    {
        internal readonly MySqlConnection conexion;

        public OracleConnection(string p_cadenaConexion)
        {
            conexion = new MySqlConnection(p_cadenaConexion);
        }

        public override string ConnectionString
        {
            get { return conexion.ConnectionString; }
            set { conexion.ConnectionString = value; }
        }

        public override string Database => conexion.Database;
        public override string DataSource => conexion.DataSource;
        public override string ServerVersion => conexion.ServerVersion;
        public override ConnectionState State => conexion.State;
        public override void ChangeDatabase(string p_base) => conexion.ChangeDatabase(p_base);
        public override void Close() => conexion.Close();
        public override void Open() => conexion.Open();

        public new OracleTransaction BeginTransaction() => (OracleTransaction)BeginDbTransaction(IsolationLevel.Unspecified);

        protected override DbTransaction BeginDbTransaction(IsolationLevel p_nivel)
        {
            return new OracleTransaction(this, conexion.BeginTransaction(p_nivel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OracleCommand { Connection = this };
        }

        protected override void Dispose(bool p_liberando)
        {
            if (p_liberando) conexion.Dispose();
            base.Dispose(p_liberando);
        }
    }

    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection conexion;
        internal readonly MySqlTransaction transaccion;

        internal OracleTransaction(OracleConnection p_conexion, MySqlTransaction p_transaccion)
        {
            conexion = p_conexion;
            transaccion = p_transaccion;
        }

        protected override DbConnection DbConnection => conexion;
        public override IsolationLevel IsolationLevel => transaccion.IsolationLevel;
        public override void Commit() => transaccion.Commit();
        public override void Rollback() => transaccion.Rollback();
    }

    public sealed class OracleParameter : DbParameter
    {
        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override byte Precision { get; set; }
        public override byte Scale { get; set; }
        public override void ResetDbType() => DbType = DbType.String;

        internal bool EsCursor => OracleDbType == OracleDbType.RefCursor;
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> parametros = new List<OracleParameter>();

        internal IEnumerable<OracleParameter> Todos => parametros;

        public override int Count => parametros.Count;
        public override object SyncRoot => parametros;
        public override int Add(object p_valor) { parametros.Add((OracleParameter)p_valor); return parametros.Count - 1; }
        public override void AddRange(Array p_valores) { foreach (object v_valor in p_valores) Add(v_valor); }
        public override void Clear() => parametros.Clear();
        public override bool Contains(object p_valor) => parametros.Contains(p_valor);
        public override bool Contains(string p_nombre) => IndexOf(p_nombre) >= 0;
        public override void CopyTo(Array p_destino, int p_indice) => ((ICollection)parametros).CopyTo(p_destino, p_indice);
        public override IEnumerator GetEnumerator() => parametros.GetEnumerator();
        public override int IndexOf(object p_valor) => parametros.IndexOf((OracleParameter)p_valor);
        public override int IndexOf(string p_nombre) => parametros.FindIndex(p => p.ParameterName == p_nombre);
        public override void Insert(int p_indice, object p_valor) => parametros.Insert(p_indice, (OracleParameter)p_valor);
        public override void Remove(object p_valor) => parametros.Remove((OracleParameter)p_valor);
        public override void RemoveAt(int p_indice) => parametros.RemoveAt(p_indice);
        public override void RemoveAt(string p_nombre) => parametros.RemoveAt(IndexOf(p_nombre));
        protected override DbParameter GetParameter(int p_indice) => parametros[p_indice];
        protected override DbParameter GetParameter(string p_nombre) => parametros[IndexOf(p_nombre)];
        protected override void SetParameter(int p_indice, DbParameter p_valor) => parametros[p_indice] = (OracleParameter)p_valor;
        protected override void SetParameter(string p_nombre, DbParameter p_valor) => parametros[IndexOf(p_nombre)] = (OracleParameter)p_valor;
    }

    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection parametros = new OracleParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new OracleConnection Connection { get; set; }
        public new OracleTransaction Transaction { get; set; }
        protected override DbConnection DbConnection { get => Connection; set => Connection = (OracleConnection)value; }
        protected override DbTransaction DbTransaction { get => Transaction; set => Transaction = (OracleTransaction)value; }
        protected override DbParameterCollection DbParameterCollection => parametros;
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new OracleParameter();

        public override int ExecuteNonQuery()
        {
            MySqlCommand v_comando = Preparar();
            OracleParameter v_cursor = parametros.Todos.FirstOrDefault(p => p.EsCursor);
            if (v_cursor != null)
            {
                v_cursor.Value = new OracleRefCursor(v_comando.ExecuteReader());
                return -1;
            }
            int v_filas = v_comando.ExecuteNonQuery();
            foreach (MySqlParameter v_salida in v_comando.Parameters)
            {
                var v_parametro = parametros.Todos.ElementAt(int.Parse(v_salida.SourceColumn));
                if (v_parametro.Direction != ParameterDirection.Input) v_parametro.Value = v_salida.Value;
            }
            return v_filas;
        }

        public override object ExecuteScalar() => Preparar().ExecuteScalar();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior p_comportamiento) => Preparar().ExecuteReader(p_comportamiento);

        /// <summary>
        /// The MariaDB command for this one. A procedure's parameters take the names of its own
        /// parameters by position; the ref cursor has no parameter there.
        /// </summary>
        private MySqlCommand Preparar()
        {
            var v_comando = new MySqlCommand(CommandText, Connection.conexion, Transaction?.transaccion) { CommandType = CommandType, CommandTimeout = CommandTimeout };
            string[] v_nombres = CommandType == CommandType.StoredProcedure ? NombresParametros() : null;
            int v_posicion = 0;
            foreach (var v_parametro in parametros.Todos.Select((p, i) => new { Parametro = p, Indice = i }).Where(p => !p.Parametro.EsCursor))
            {
                OracleParameter p = v_parametro.Parametro;
                string v_nombre = p.Direction == ParameterDirection.ReturnValue || v_nombres == null ? p.ParameterName : v_nombres[v_posicion++];
                v_comando.Parameters.Add(new MySqlParameter
                {
                    ParameterName = v_nombre,
                    DbType = p.DbType,
                    Direction = p.Direction,
                    Size = p.Size,
                    Precision = p.Precision,
                    Scale = p.Scale,
                    Value = p.Value ?? DBNull.Value,
                    SourceColumn = v_parametro.Indice.ToString()
                });
            }
            return v_comando;
        }

        private string[] NombresParametros()
        {
            string[] v_partes = CommandText.Split('.');
            using (var v_consulta = new MySqlCommand(
                "SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = COALESCE(@esquema, DATABASE()) AND SPECIFIC_NAME = @nombre AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION",
                Connection.conexion, Transaction?.transaccion))
            {
                v_consulta.Parameters.AddWithValue("@esquema", v_partes.Length > 1 ? v_partes[0] : null);
                v_consulta.Parameters.AddWithValue("@nombre", v_partes.Last());
                var v_nombres = new List<string>();
                using (var v_lector = v_consulta.ExecuteReader())
                    while (v_lector.Read()) v_nombres.Add(v_lector.GetString(0));
                return v_nombres.ToArray();
            }
        }
    }
}

namespace Oracle.ManagedDataAccess.Types
{
    /// <summary>A ref cursor: the rows that the procedure returned.</summary>
    public sealed class OracleRefCursor : IDisposable
    {
        private readonly DbDataReader lector;

        internal OracleRefCursor(DbDataReader p_lector)
        {
            lector = p_lector;
        }

        public DbDataReader GetDataReader() => lector;

        public void Dispose() => lector.Dispose();
    }
}
