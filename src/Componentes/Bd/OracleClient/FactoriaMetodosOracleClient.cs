/*
 * Builds delegate implementations at run time that call Oracle stored procedures, or SQL text,
 * through an open transaction. A factory closure receives a delegate type and reads its Invoke
 * signature to pick a path. A return of IEnumerable<T> emits two types in a collectible dynamic
 * assembly: a sealed item type implementing T, and an enumerator type that runs the command lazily
 * on its first MoveNext. Any other return emits a body that runs the procedure once and copies
 * outputs back. In every path the delegate's first argument is the transaction, and the descriptor
 * map supplies, per .NET type, value conversion and trace formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd;
using Dalrazo.Rf.Componentes.Bd.OleDb;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

namespace Dalrazo.Rf.Componentes.Bd.OracleClient
{
	/// <summary>
	/// Holds no fields, so all state lives in the returned closures and the emitted types; nothing
	/// is cached, and each enumerable build creates a new dynamic assembly.
	/// </summary>
	internal static class FactoriaMetodosOracleClient
	{
		#region >>> Métodos
		/// <summary>
		/// The returned closure captures the descriptor map; each call with a delegate type and a
		/// configuration builds a new delegate through Crear, passing the connection type along
		/// unchanged.
		/// </summary>
		public static Func<Type, Funcion.Config, Delegate> CrearFactoria(IDictionary<Type, IDescriptorTipo> p_tipos, String p_tipoConexion)
		{
			Func<Type, Funcion.Config, Delegate> v_resultado =
				(p_tipoDelegado, p_config) =>
					FactoriaMetodosOracleClient.Crear(p_tipos, p_tipoDelegado, p_config, p_tipoConexion);
			return v_resultado;
		}

		/// <summary>
		/// Works from the delegate's Invoke method, which carries the signature the emitted code
		/// has to match: its return type chooses the path and its parameters become command
		/// parameters.
		/// </summary>
		private static Delegate Crear(IDictionary<Type, IDescriptorTipo> p_tipos, Type p_tipoDelegado, Funcion.Config p_config, String p_tipoConexion)
		{
			MethodInfo v_especificacionMetodo = p_tipoDelegado.GetMethod("Invoke");

			// SingleOrDefault returns null when the attribute is absent and throws
			// InvalidOperationException if the delegate type carries it more than once.
			NombreAttribute v_nombreAtributo = (NombreAttribute)p_tipoDelegado.GetCustomAttributes(typeof(NombreAttribute), false).SingleOrDefault();

			// The resolved name becomes the stored procedure's CommandText; for example, a
			// delegate type ObtenerClientes without the attribute calls the procedure
			// "ObtenerClientes".
			String v_nombreFuncion = v_nombreAtributo == null ? p_tipoDelegado.Name : v_nombreAtributo.Nombre;

			Type v_tipoResultado = v_especificacionMetodo.ReturnType;
			ParameterInfo[] v_parametros = v_especificacionMetodo.GetParameters();

			MetodoDinamico v_metodoDinamico;
			// Only a return type built exactly from IEnumerable<> takes the cursor path; List<T>,
			// arrays or IEnumerator<T> fall to the non-query path, which then looks the return
			// type up in the descriptor map like a scalar.
			if ((v_tipoResultado.IsGenericType) && (v_tipoResultado.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
			{
				v_metodoDinamico = FactoriaMetodosOracleClient.CrearMetodoEnumerable(p_tipos, v_nombreFuncion, p_tipoDelegado, v_especificacionMetodo, v_tipoResultado, v_parametros, p_config);
			}
			else
			{
				v_metodoDinamico = FactoriaMetodosOracleClient.CrearMetodoNonQuery(p_tipos, v_nombreFuncion, v_especificacionMetodo, v_parametros, p_config);
			}

			Delegate v_resultado = v_metodoDinamico.GenerarDelegado(p_tipoDelegado);

			return v_resultado;
		}
		#endregion

		#region >>> Métodos (SQL)
		/// <summary>
		/// SQL-text counterpart of CrearFactoria; the emitted code takes the statement text from
		/// the delegate's second argument at call time instead of using a procedure name.
		/// </summary>
		public static Func<Delegate, Type, Funcion.Config, Delegate> CrearFactoriaSql(IDictionary<Type, IDescriptorTipo> p_tipos, String p_tipoConexion)
		{
			Func<Delegate, Type, Funcion.Config, Delegate> v_resultado =
				(p_sql, p_tipoDelegado, p_config) =>
					FactoriaMetodosOracleClient.CrearSql(p_tipos, p_sql, p_tipoDelegado, p_config, p_tipoConexion);
			return v_resultado;
		}

		/// <summary>
		/// Shares Crear's shape, but only sequence-returning delegates are handled here; other
		/// return types end in NotImplementedException.
		/// </summary>
		private static Delegate CrearSql(IDictionary<Type, IDescriptorTipo> p_tipos, Delegate p_sql, Type p_tipoDelegado, Funcion.Config p_config, String p_tipoConexion)
		{
			MethodInfo v_especificacionMetodo = p_tipoDelegado.GetMethod("Invoke");
			Type v_tipoResultado = v_especificacionMetodo.ReturnType;
			ParameterInfo[] v_parametros = v_especificacionMetodo.GetParameters();

			MetodoDinamico v_metodoDinamico;
			if ((v_tipoResultado.IsGenericType) && (v_tipoResultado.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
			{
				v_metodoDinamico = FactoriaMetodosOracleClient.CrearMetodoEnumerableSql(p_tipos, p_tipoDelegado, v_especificacionMetodo, v_tipoResultado, v_parametros, p_config);
			}
			else
			{
				throw new NotImplementedException();
			}

			Delegate v_resultado = v_metodoDinamico.GenerarDelegado(p_tipoDelegado);

			return v_resultado;
		}

		/// <summary>
		/// Strips by-ref types so ref and out parameters use the descriptor of their element type
		/// (Int32&amp; uses the Int32 entry). The dictionary indexer throws KeyNotFoundException
		/// for an unregistered type, and because this runs while methods are being built, that
		/// error comes at factory time rather than at call time.
		/// </summary>
		private static IDescriptorTipo ObtenerDescriptor(IDictionary<Type, IDescriptorTipo> p_tipos, Type p_tipo)
		{
			if  (p_tipo.IsByRef)
				p_tipo = p_tipo.GetElementType();

			IDescriptorTipo v_resultado = p_tipos[p_tipo];

			return v_resultado;
		}

		#region Ejecución de comandos que devuelven una secuencia de datos
		/// <summary>
		/// Builds the lazy path in nested steps: the element type first, then the enumerator inside
		/// the element type's callback, then the delegate body inside the enumerator's callback, so
		/// each step has the Type it needs. The body only constructs the enumerator, so calling the
		/// delegate does not touch the database; the procedure runs on the first MoveNext.
		/// </summary>
		private static MetodoDinamico CrearMetodoEnumerable(IDictionary<Type, IDescriptorTipo> p_tipos, String p_nombreFuncion, Type p_tipoDelegado, MethodInfo p_especificacionMetodo, Type p_tipoResultado, ParameterInfo[] p_parametros, Funcion.Config p_config)
		{
			// Assembly, module and type names all derive from the delegate type name; a delegate
			// Foo yields types named Foo_Item and Foo_Enumerador.
			Ensamblado v_ensamblado = new Ensamblado(p_tipoDelegado.Name + "_Ensamblado", AssemblyBuilderAccess.RunAndCollect);

			Modulo v_modulo = v_ensamblado.DefinirModulo(p_tipoDelegado.Name + "_Modulo");

			//---------------------------------------------------------
			#region Variables exteriores a las acciones
			MetodoDinamico v_metodoDinamico = null;
			#endregion

			// v_metodoDinamico is assigned inside the innermost callback and read after Generar,
			// so the result depends on that callback having run by then.
			FactoriaMetodosOracleClient.CrearTipoElemento(v_modulo, p_tipoDelegado, p_tipoResultado, p_config, p_tipoElemento =>
				FactoriaMetodosOracleClient.CrearTipoEnumerador(p_tipos, v_modulo, p_nombreFuncion, p_tipoDelegado, p_parametros, p_tipoResultado, p_tipoElemento, p_config, p_tipoEnumerador =>
						{
							#region Expresiones-Sentencias reutilizadas
							// Placeholder standing for the delegate's first argument, the
							// transaction.
							Expresiones.ParametroTransaccion v_transaccion = new Expresiones.ParametroTransaccion();
							#endregion

							// DefaultIfEmpty on an empty sequence yields exactly one element, the
							// transaction placeholder, and the remaining delegate parameters
							// follow in order. The array length therefore equals the delegate's
							// parameter count, which matches the enumerator constructor built from
							// the same parameters.
							Expresiones.IParametro[] v_parametros = Enumerable.Empty<Expresiones.IParametro>()
								.DefaultIfEmpty(v_transaccion)
								.Concat(
									p_especificacionMetodo.GetParameters().Skip(1)
										.Select(p_info => Expresiones.Expresion.Parametro(p_info))
										.Cast<Expresiones.IParametro>())
								.ToArray();

							// The emitted body is a single return of a new enumerator built from
							// the delegate's arguments.
							v_metodoDinamico =
								new MetodoDinamico(
									p_especificacionMetodo,
									p_this =>
										Sentencia.Return(Expresiones.Expresion.Instancia(p_tipoEnumerador, v_parametros)));
						})
				);

			// Finishes the dynamic assembly; the method returned below is whatever the enumerator
			// callback stored.
			v_ensamblado.Generar();

			return v_metodoDinamico;
		}

		/// <summary>
		/// Defines the class that serves as both the sequence and its enumerator. The constructor
		/// copies every delegate argument into fields and resets state, current item, command,
		/// cursor and reader. The generic GetEnumerator returns a new instance built from the
		/// stored arguments, MoveNext does the database work, and Dispose releases what MoveNext
		/// opened. The transaction is not released.
		/// </summary>
		private static void CrearTipoEnumerador(IDictionary<Type, IDescriptorTipo> p_tipos, Modulo p_modulo, String p_nombreFuncion, Type p_tipoDelegado, ParameterInfo[] p_parametros, Type p_tipoResultado, Type p_tipoElemento, Funcion.Config p_config, Action<Type> p_callback)
		{
			// Both interface types are built from the T of the delegate's IEnumerable<T> return.
			Type v_tipoEnumerador =
				typeof(IEnumerator<>).MakeGenericType(p_tipoResultado.GetGenericArguments());
			Type v_tipoEnumerable =
				typeof(IEnumerable<>).MakeGenericType(p_tipoResultado.GetGenericArguments());

			// The same emitted class is returned by the delegate as IEnumerable<T> and handed out
			// by GetEnumerator as IEnumerator<T>.
			Type[] v_tiposInterface = { v_tipoEnumerador, typeof(IEnumerator), v_tipoEnumerable, typeof(IEnumerable), typeof(IDisposable) };
			Tipo v_enumerador =
				p_modulo.DefinirTipo(p_tipoDelegado.Name + "_Enumerador",
					TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.Sealed,
					typeof(Object), v_tiposInterface, p_callback);

			// There is one field per delegate parameter, in parameter order, named after the
			// parameter with "_" appended (transaccion becomes transaccion_). v_campos[0]
			// therefore holds the transaction that MoveNext reads.
			Campo[] v_campos = p_parametros
				.Select(p_parametro => v_enumerador.DefinirCampo(p_parametro.Name + "_", p_parametro.ParameterType, FieldAttributes.Private))
				.ToArray();
			// Stays 0 until MoveNext has executed the command and opened the reader, then becomes
			// 1; MoveNext branches on it.
			Campo v_estado = v_enumerador.DefinirCampo("estado_", typeof(int), FieldAttributes.Private);
			Type v_tipoItem = p_tipoResultado.GetGenericArguments()[0];
			Campo v_current = v_enumerador.DefinirCampo("current_", v_tipoItem, FieldAttributes.Private);
			Campo v_comando = v_enumerador.DefinirCampo("command_", typeof(IDbCommand), FieldAttributes.Private);
			// Resolved by assembly-qualified name while emitting, so Oracle.ManagedDataAccess must
			// be loadable; Type.GetType returns null when it cannot resolve the name.
			Type tipoOracleRefCursor = Type.GetType("Oracle.ManagedDataAccess.Types.OracleRefCursor,Oracle.ManagedDataAccess");
			Campo v_oracleRefCursor = v_enumerador.DefinirCampo("oracleRefCursor_", tipoOracleRefCursor, FieldAttributes.Private);
			Campo v_dataReader = v_enumerador.DefinirCampo("dataReader_", typeof(IDataReader), FieldAttributes.Private);

			//---------------------------------------------------------
			#region Acción
			Constructor v_constructor =
				new Constructor(
					MethodAttributes.Public | MethodAttributes.HideBySig,
					CallingConventions.Standard,
					v_enumerador.builder,
					p_parametros.Select(p_parametro => p_parametro.ParameterType).ToArray(),
					p_this =>
						Sentencia.Nop()
							.Luego(p_parametros
								.Zip(v_campos, (p_parametro, p_campo) => Sentencia.Asignacion(Expresion.Campo(p_this, p_campo), Expresion.Parametro(p_parametro, p_parametro.Position + 1))))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_estado), Expresion.Entero(0)))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_current), Expresion.Nulo))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_comando), Expresion.Nulo))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_oracleRefCursor), Expresion.Nulo))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_dataReader), Expresion.Nulo))
							.Luego(Sentencia.Return())
					);
			// The constructor is kept in v_constructor because the generic GetEnumerator reuses it
			// to create fresh instances.
			v_enumerador.Insertar(v_constructor);
			#endregion

			#region Métodos y propiedades de la interfaz IEnumerator
			// Explicit IEnumerator.Current: a private getter mapped onto the interface getter
			// through Sobrecarga, returning the same current_ field as the generic property, typed
			// as Object.
			v_enumerador.Insertar(
				new Propiedad("Current", System.Reflection.PropertyAttributes.None,
					new Metodo("get_Current",
						MethodAttributes.Private | MethodAttributes.SpecialName |
						MethodAttributes.HideBySig | MethodAttributes.Final |
						MethodAttributes.Virtual | MethodAttributes.NewSlot,
						typeof(Object),
						DefinicionParametroMetodo.ParametrosVacios,
						p_this => Sentencia
							.Return(Expresion.Campo(p_this, v_current)))
						.Sobrecarga(typeof(IEnumerator).GetProperty("Current").GetGetMethod())));
			// Reset always throws NotSupportedException; a sequence cannot be rewound, so callers
			// must get a new enumerator from GetEnumerator.
			v_enumerador.Insertar(
				new Metodo("Reset",
					MethodAttributes.Public | MethodAttributes.Virtual |
					MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
					typeof(void),
					DefinicionParametroMetodo.ParametrosVacios,
					p_this => Sentencia
						.Throw(Expresion.Instancia(typeof(NotSupportedException)))
						.Luego(Sentencia.Return())));
			#endregion

			#region Métodos y propiedades de la interfaz IEnumerator<>
			v_enumerador.Insertar(
				new Propiedad("Current", System.Reflection.PropertyAttributes.None,
					new Metodo("get_Current",
						MethodAttributes.Private | MethodAttributes.SpecialName |
						MethodAttributes.HideBySig | MethodAttributes.Final |
						MethodAttributes.Virtual | MethodAttributes.NewSlot,
						v_tipoItem,
						DefinicionParametroMetodo.ParametrosVacios,
						p_this => Sentencia
							.Return(Expresion.Campo(p_this, v_current)))
							.Sobrecarga(v_tipoEnumerador.GetProperty("Current").GetGetMethod())));
			#endregion

			#region IEnumerator
			// MoveNext is emitted separately because it holds the command execution and the row
			// mapping, and it needs every field handle defined above.
			FactoriaMetodosOracleClient.CrearMetodo__IEnumerator_MoveNext(p_tipos, p_nombreFuncion, p_tipoResultado, p_parametros, p_tipoElemento, v_enumerador, v_campos, v_estado, v_current, v_comando, v_oracleRefCursor, v_dataReader, p_config);
			#endregion

			#region Métodos y propiedades de la interfaz IEnumerable
			// Enumerating through non-generic IEnumerable throws NotSupportedException; foreach
			// over IEnumerable<T> and LINQ use the generic GetEnumerator below.
			v_enumerador.Insertar(
				new Metodo("GetEnumerator",
					MethodAttributes.Public | MethodAttributes.Virtual |
					MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
					typeof(IEnumerator),
					DefinicionParametroMetodo.ParametrosVacios,
					p_this => Sentencia
						.Throw(Expresion.Instancia(typeof(NotSupportedException)))
						.Luego(Sentencia.Return())));
			#endregion

			#region Métodos y propiedades de la interfaz IEnumerable<>
			// Returns a new instance built from the stored field values, transaction included, so
			// the delegate's result can be enumerated several times. Each enumeration starts at
			// state 0 and runs the procedure again with its own command, and the instance the
			// delegate returned is never advanced itself.
			v_enumerador.Insertar(
				new Metodo("GetEnumerator",
				MethodAttributes.Public | MethodAttributes.Virtual |
				MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
				v_tipoEnumerador,
				DefinicionParametroMetodo.ParametrosVacios,
				p_this => Sentencia
					.Return(Expresion.Instancia(v_constructor, v_campos.Select(p_campo => Expresion.Campo(p_this, p_campo)).ToArray())))
					.Sobrecarga(v_tipoEnumerable.GetMethod("GetEnumerator")));
			#endregion

			#region IDisposable
			// Releases the cursor, then the reader, then the command, each only when non-null and
			// then set to null, so a second Dispose skips them. The closing trace "<<< name()" is
			// always written, even when MoveNext never ran.
			v_enumerador.Insertar(
				new Metodo("Dispose",
				MethodAttributes.Public | MethodAttributes.Virtual |
				MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
				typeof(void),
				DefinicionParametroMetodo.ParametrosVacios,
				p_this => Sentencia
					.Si(
						Expresion.No(Expresion.Igual(Expresion.Campo(p_this, v_oracleRefCursor), Expresion.Nulo)),
						Sentencia
							.Llamada(Expresion.Campo(p_this, v_oracleRefCursor), "Dispose", typeof(IDisposable))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_oracleRefCursor), Expresion.Nulo)))
					.Luego(Sentencia.Si(
						Expresion.No(Expresion.Igual(Expresion.Campo(p_this, v_dataReader), Expresion.Nulo)),
						Sentencia
							.Llamada(Expresion.Campo(p_this, v_dataReader), "Dispose", typeof(IDisposable))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_dataReader), Expresion.Nulo))))
					.Luego(Sentencia.Si(
						Expresion.No(Expresion.Igual(Expresion.Campo(p_this, v_comando), Expresion.Nulo)),
						Sentencia
							.Llamada(Expresion.Campo(p_this, v_comando), "Dispose", typeof(IDisposable))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_comando), Expresion.Nulo))))
					.Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format("<<< {0}()", p_nombreFuncion))))
					.Luego(Sentencia.Return())));
			#endregion
		}

		/// <summary>
		/// Emits MoveNext as a two-state machine. In state 0 it creates a stored-procedure command
		/// on the transaction's connection and binds delegate parameters 2..n. It adds an output
		/// parameter whose value after ExecuteNonQuery is taken as the ref cursor, opens the
		/// cursor's reader, keeps command, cursor and reader in fields and sets state 1. Later
		/// calls reload them from the fields. Each call then reads one row, returning false at the
		/// end or building current_ from the columns.
		/// </summary>
		private static void CrearMetodo__IEnumerator_MoveNext(IDictionary<Type, IDescriptorTipo> p_tipos, String p_nombreFuncion, Type p_tipoResultado, ParameterInfo[] p_parametros, 
			Type p_tipoElemento, Tipo p_enumerador,
			Campo[] p_campos, Campo p_estado, Campo p_current, Campo p_comando, Campo p_oracleRefCursor, Campo p_dataReader,
			Funcion.Config p_config)
		{
			#region Variables exteriores
			// These Expresiones.Variable objects are locals of the emitted method and last for one
			// MoveNext call only, which is why anything needed on later calls is also copied into
			// a field.
			Expresiones.Variable v_comando = new Expresiones.Variable(typeof(IDbCommand));
			Expresiones.Variable v_transaccion = new Expresiones.Variable(typeof(IDbTransaction));
			Expresiones.Variable v_coleccionParametros = new Expresiones.Variable(typeof(IDataParameterCollection));
			Expresiones.Variable v_oracleCursor = new Expresiones.Variable(Type.GetType("Oracle.ManagedDataAccess.Types.OracleRefCursor,Oracle.ManagedDataAccess"));
			Expresiones.Variable v_dataReader = new Expresiones.Variable(typeof(IDataReader));
			Expresiones.Variable v_crono = new Expresiones.Variable(typeof(Stopwatch));
			// Flattens the properties of every element interface in the order reflection returns
			// them; property i is read from reader column i. For example, with Id then Nombre,
			// column 0 fills Id and column 1 fills Nombre. CrearTipoElemento uses the same calls,
			// so this matches its constructor parameter order.
			PropertyInfo[] v_propiedades = p_tipoResultado.GetGenericArguments()
				.SelectMany(p_interfazElemento => p_interfazElemento.GetProperties())
				.ToArray();
			// Created with CreateParameter and later given a direction of Output; after execution
			// its Value is read as the cursor.
			Expresiones.Variable v_parametroDataReader = new Expresiones.Variable(Type.GetType("Oracle.ManagedDataAccess.Client.OracleParameter,Oracle.ManagedDataAccess"));
			// Skips the transaction on both sides and pairs each remaining parameter with its
			// field, a fresh IDataParameter local and its descriptor. The delegate (IDbTransaction
			// t, int id, string nombre) gives two entries, id and nombre. No ParameterName is set
			// in this path, so parameters are added in this order, with the cursor output
			// parameter added last.
			var v_parametros = p_parametros.Skip(1)
				.Zip(p_campos.Skip(1), (p_parametro, p_campo) => new { Parametro = p_parametro, Campo = p_campo, ParametroBd = new Expresiones.Variable(typeof(IDataParameter)), Descriptor = FactoriaMetodosOracleClient.ObtenerDescriptor(p_tipos, p_parametro.ParameterType) })
				.ToArray();
			// Each property's descriptor is looked up now, with its column position, so an
			// unregistered property type fails while emitting and not on the first row.
			var v_propiedades_ = v_propiedades.Select((p_propiedad, p_indice) => new { Descriptor = FactoriaMetodosOracleClient.ObtenerDescriptor(p_tipos, p_propiedad.PropertyType), Posicion = p_indice }).ToArray();
			// Holds the result of IDataReader.Read for the current call.
			Expresiones.Variable v_resultado = new Expresiones.Variable(typeof(Boolean));
			#endregion

			//---------------------------------------------------------
			#region Acción
			p_enumerador.Insertar(
				new Metodo("MoveNext",
					MethodAttributes.Public | MethodAttributes.Virtual |
					MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
					typeof(Boolean),
					DefinicionParametroMetodo.ParametrosVacios,
					p_this =>
					{
						// Prepara el comando con sus parámetros y el cursor de salida
						ISentencia v_preparacion =
							Sentencia.LuegoSi(
								Sentencia
									.Asignacion(v_transaccion, Expresion.Campo(p_this, p_campos[0]))
									.Luego(Sentencia.Asignacion(v_comando, Expresion.Llamada(Expresion.Propiedad(v_transaccion, "Connection", typeof(IDbTransaction)), "CreateCommand", typeof(IDbConnection))))
									.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "Connection", typeof(IDbCommand)), Expresion.Propiedad(v_transaccion, "Connection", typeof(IDbTransaction))))
									.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "Transaction", typeof(IDbCommand)), v_transaccion))
									.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "CommandType", typeof(IDbCommand)), Expresion.Entero((Int32)CommandType.StoredProcedure)))
									.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "CommandText", typeof(IDbCommand)), Expresion.Texto(p_nombreFuncion)))
									.Luego(Sentencia.Asignacion(v_coleccionParametros, Expresion.Propiedad(v_comando, "Parameters", typeof(IDbCommand))))
									.Luego(v_parametros.Select(p_parametro =>
										Sentencia
											.Asignacion(p_parametro.ParametroBd, Expresion.Llamada(v_comando, "CreateParameter", typeof(IDbCommand)))
											.Luego(Sentencia.Llamada(v_coleccionParametros, "Add", typeof(IList), p_parametro.ParametroBd))
											.Luego(DescriptorTipo.InicializacionParametroBd(p_parametro.Descriptor, p_parametro.ParametroBd, p_parametro.Parametro))
											.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, "Value", typeof(IDataParameter)), p_parametro.Descriptor.ComoValorBd(Expresion.Campo(p_this, p_parametro.Campo))))))
									.Luego(Sentencia.Asignacion(v_parametroDataReader, Expresion.Llamada(v_comando, "CreateParameter", typeof(IDbCommand))))
									.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_parametroDataReader, "OracleDbType", Type.GetType("Oracle.ManagedDataAccess.Client.OracleParameter,Oracle.ManagedDataAccess")), Expresion.Entero(121)))
									.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_parametroDataReader, "Direction", typeof(IDataParameter)), Expresion.Entero((Int32)ParameterDirection.Output)))
									.Luego(Sentencia.Llamada(v_coleccionParametros, "Add", typeof(IList), v_parametroDataReader))
									.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, p_comando), v_comando)),
								p_parametros.Skip(1).Any(),
								() => Sentencia.Llamada("WriteLine", typeof(Trace),
									Expresion.Llamada("Format", typeof(String),
										Expresion.Propiedad("InvariantCulture", typeof(CultureInfo)),
										Expresion.Texto(String.Format(">>> {0}({1})", p_nombreFuncion, p_parametros.Skip(1).Select((parameterInfo, index) => parameterInfo.IsDefined(typeof(OutAttribute), false) ? parameterInfo.Name : String.Format(ObtenerDescriptor(p_tipos, parameterInfo.ParameterType).FormatoLiteral, "{" + index + "}")).Aggregate((a, b) => a + ", " + b))),
										Expresion.Array<Object>(p_campos.Skip(1).Select(p_campo => Expresion.ComoReferencia(Expresion.Campo(p_this, p_campo))).ToArray()))));

						// Ejecuta el comando y obtiene el lector del cursor
						ISentencia v_apertura =
							Sentencia.LuegoSi(
								Sentencia.LuegoSi(
									v_preparacion,
									!p_parametros.Skip(1).Any(),
									() => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format(">>> {0}()", p_nombreFuncion)))),
								!p_config.Traza,
								() => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(">>> Sin trazas")))
								.Luego(Sentencia.Llamada(v_comando, "ExecuteNonQuery", typeof(IDbCommand)))
								.Luego(Sentencia.Asignacion(v_oracleCursor, Expresion.Propiedad(v_parametroDataReader, "Value", typeof(IDataParameter))))
								.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, p_oracleRefCursor), v_oracleCursor))
								.Luego(Sentencia.Asignacion(v_dataReader, Expresion.Llamada(v_oracleCursor, "GetDataReader", Type.GetType("Oracle.ManagedDataAccess.Types.OracleRefCursor,Oracle.ManagedDataAccess"))))
								.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, p_dataReader), v_dataReader))
								.Luego(Sentencia.Asignacion(v_crono, Expresion.Llamada("StartNew", typeof(Stopwatch))));

						// Covers the whole first-call path. The entry trace, with or without
						// arguments, is always written, followed by ">>> Sin trazas" when Traza is
						// off. When Traza is on, a header of property names joined by tabs is
						// written, then a matching line of dashes: Id and Nombre give "
						// Id\tNombre" and "    --\t------". State becomes 1 only at the end, so if
						// anything before throws, the next MoveNext starts setup again.
						ISentencia v_inicio =
							Sentencia.LuegoSi(
								Sentencia.LuegoSi(
									v_apertura,
									p_config.Traza,
									() => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format("    {0}", v_propiedades.Select((propertyInfo, index) => propertyInfo.Name).Aggregate((a, b) => a + "\t" + b))))),
								p_config.Traza,
								() => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format("    {0}", v_propiedades.Select((propertyInfo, index) => new String('-', propertyInfo.Name.Length)).Aggregate((a, b) => a + "\t" + b)))))
								.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, p_estado), Expresion.Entero(1)));

						// Lee el siguiente registro
						ISentencia v_lectura =
							Sentencia
								.Si(
									Expresion.Igual(Expresion.Campo(p_this, p_estado), Expresion.Entero(0)),
									v_inicio,
									Sentencia
										.Asignacion(v_comando, Expresion.Campo(p_this, p_comando))
										.Luego(Sentencia.Asignacion(v_dataReader, Expresion.Campo(p_this, p_dataReader))))
								.Luego(Sentencia.Try(
									Sentencia.Asignacion(v_resultado, Expresion.Llamada(Expresion.Campo(p_this, p_dataReader), "Read", typeof(IDataReader))),
									Sentencia.Catch<Exception>(p_excepcion =>
										Sentencia.Throw(Expresion.Instancia(typeof(DalrazoException), Expresion.Propiedad(p_excepcion, "Message", typeof(Exception)), Expresion.Texto(p_nombreFuncion))))))
								.Luego(Sentencia.Si(Expresion.No(v_resultado), Sentencia.Return(Expresion.Entero(0))));

						// A Read failure is rethrown as DalrazoException carrying the original
						// message and the function name. On a row, when Traza is on, the column
						// values are traced tab-separated with InvariantCulture. Then current_
						// becomes a new item whose constructor gets each column converted by
						// ComoValorNet with its property's descriptor, and the method returns
						// true. When Read returns false the method returns false without changing
						// current_.
						return
							Sentencia.LuegoSi(
								v_lectura,
								p_config.Traza,
								() => Sentencia.Llamada("WriteLine", typeof(Trace),
									Expresion.Llamada("Format", typeof(String),
										Expresion.Propiedad("InvariantCulture", typeof(CultureInfo)),
										Expresion.Texto(String.Format("    {0}", v_propiedades.Select((propertyInfo, index) => "{" + index + "}").Aggregate((a, b) => a + "\t" + b))),
										Expresion.Array<Object>(v_propiedades.Select((p_propiedad, p_indice) => Expresion.Llamada(v_dataReader, "get_Item", typeof(IDataRecord), Expresion.Entero(p_indice))).ToArray()))))
								.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, p_current), Expresion.Instancia(p_tipoElemento, v_propiedades_.Select(p_propiedad => Expresion.ComoValorNet(Expresion.Llamada(v_dataReader, "get_Item", typeof(IDataRecord), Expresion.Entero(p_propiedad.Posicion)), p_propiedad.Descriptor)).ToArray())))
								.Luego(Sentencia.Return(Expresion.Entero(1)));
					}));
			#endregion
		}

		/// <summary>
		/// Emits a sealed class implementing the element interfaces, the type arguments of the
		/// IEnumerable&lt;T&gt; return. It holds one private field per property, a constructor
		/// taking every property value in flattened property order, and read-only getters returning
		/// the fields. p_callback is passed to DefinirTipo together with the definition, so the
		/// enumerator is built from this type.
		/// </summary>
		private static void CrearTipoElemento(Modulo p_modulo, Type p_tipoDelegado, Type p_tipoResultado, Funcion.Config p_config, Action<Type> p_callback)
		{
			var v_tiposInterface = p_tipoResultado.GetGenericArguments().ToArray();

			Tipo v_tipo =
				p_modulo.DefinirTipo(p_tipoDelegado.Name + "_Item", TypeAttributes.Sealed, typeof(object), v_tiposInterface, p_callback);

			PropertyInfo[] v_propiedades = v_tiposInterface
							.SelectMany(p_tipoElemento => p_tipoElemento.GetProperties())
							.ToArray();

			// The field for property Nombre is _Nombre, with the property's type.
			Campo[] v_campos = v_propiedades.Select(p_propiedad =>
						v_tipo.DefinirCampo("_" + p_propiedad.Name, p_propiedad.PropertyType, FieldAttributes.Private))
						.ToArray();

			#region Constructor
			// Field i is assigned from argument i + 1 because argument 0 of an instance
			// constructor is the instance itself.
			v_tipo.Insertar(
				new Constructor(
						MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.RTSpecialName,
						CallingConventions.HasThis,
						v_tipo.builder,
						v_propiedades.Select(p_propiedad => p_propiedad.PropertyType).ToArray(),
						p_this =>
									Sentencia
										.Luego(Sentencia.Nop(), v_campos.Select((p_campo, p_indice) => new { Campo = p_campo, Parametro = Expresion.Parametro(p_indice + 1, p_campo.Nombre, p_campo.Tipo, Direccion.Entrada, null) }).Select(p_par => Sentencia.Asignacion(Expresion.Campo(p_this, p_par.Campo), p_par.Parametro)))
										.Luego(Sentencia.Return()))
			);
			#endregion

			#region propiedades
			// Getters are named get_<Property> and marked Virtual, Final and NewSlot so they match
			// the interface members by name and signature.
			v_tipo.Insertar(
				v_propiedades.Zip(v_campos, (p_info, p_campo) => new { Nombre = p_info.Name, Campo = p_campo })
				.Select(p_par =>
					new Propiedad(p_par.Nombre, System.Reflection.PropertyAttributes.None,
						new Metodo("get_" + p_par.Nombre,
							MethodAttributes.Public | MethodAttributes.Virtual |
							MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot | MethodAttributes.SpecialName,
							p_par.Campo.Tipo,
							DefinicionParametroMetodo.ParametrosVacios,
							p_this => Sentencia.Return(Expresion.Campo(p_this, p_par.Campo)))))
					);
			#endregion
		}

		/// <summary>
		/// SQL-text counterpart of CrearMetodoEnumerable. It needs at least the transaction and SQL
		/// string parameters; fewer than two throws InvalidOperationException before anything is
		/// emitted. The name used in traces is the delegate type name plus "_Sql", so Buscar traces
		/// as "Buscar_Sql".
		/// </summary>
		private static MetodoDinamico CrearMetodoEnumerableSql(IDictionary<Type, IDescriptorTipo> p_tipos, Type p_tipoDelegado, MethodInfo p_especificacionMetodo, Type p_tipoResultado, ParameterInfo[] p_parametros, Funcion.Config p_config)
		{
			if (p_parametros.Length < 2)
				throw new InvalidOperationException("No puede crearse función si no tiene al menos los parámetros transacción y sql de tipo IDbTransaction y string respectivamente");

			String v_nombreFuncion = String.Format("{0}_Sql", p_tipoDelegado.Name);

			Ensamblado v_ensamblado = new Ensamblado(p_tipoDelegado.Name + "_Ensamblado", AssemblyBuilderAccess.RunAndCollect);

			Modulo v_modulo = v_ensamblado.DefinirModulo(p_tipoDelegado.Name + "_Modulo");

			//---------------------------------------------------------
			#region Variables exteriores a las acciones
			MetodoDinamico v_metodoDinamico = null;
			#endregion

			FactoriaMetodosOracleClient.CrearTipoElemento(v_modulo, p_tipoDelegado, p_tipoResultado, p_config, p_tipoElemento =>
				FactoriaMetodosOracleClient.CrearTipoEnumeradorSql(p_tipos, v_modulo, v_nombreFuncion, p_tipoDelegado, p_parametros, p_tipoResultado, p_tipoElemento, p_config, p_tipoEnumerador =>
				{
						#region Expresiones-Sentencias reutilizadas
						Expresiones.ParametroTransaccion v_transaccion = new Expresiones.ParametroTransaccion();
					#endregion

					// As in the stored-procedure path, the transaction placeholder comes first and
					// the SQL text sits in the second slot.
					Expresiones.IParametro[] v_parametros = Enumerable.Empty<Expresiones.IParametro>()
						.DefaultIfEmpty(v_transaccion)
						.Concat(
							p_especificacionMetodo.GetParameters().Skip(1)
								.Select(p_info => Expresiones.Expresion.Parametro(p_info))
								.Cast<Expresiones.IParametro>())
						.ToArray();

					v_metodoDinamico =
						new MetodoDinamico(
							p_especificacionMetodo,
							p_this =>
								Sentencia.Return(Expresiones.Expresion.Instancia(p_tipoEnumerador, v_parametros)));
				})
			);

			v_ensamblado.Generar();

			return v_metodoDinamico;
		}

		/// <summary>
		/// Same shape as CrearTipoEnumerador minus the ref cursor field, because here the reader
		/// comes straight from ExecuteReader; Dispose releases only the reader and then the
		/// command.
		/// </summary>
		private static void CrearTipoEnumeradorSql(IDictionary<Type, IDescriptorTipo> p_tipos, Modulo p_modulo, String p_nombreFuncion, Type p_tipoDelegado, ParameterInfo[] p_parametros, Type p_tipoResultado, Type p_tipoElemento, Funcion.Config p_config, Action<Type> p_callback)
		{
			Type v_tipoEnumerador =
				typeof(IEnumerator<>).MakeGenericType(p_tipoResultado.GetGenericArguments());
			Type v_tipoEnumerable =
				typeof(IEnumerable<>).MakeGenericType(p_tipoResultado.GetGenericArguments());

			Type[] v_tiposInterface = { v_tipoEnumerador, typeof(IEnumerator), v_tipoEnumerable, typeof(IEnumerable), typeof(IDisposable) };
			Tipo v_enumerador =
				p_modulo.DefinirTipo(p_tipoDelegado.Name + "_Enumerador",
					TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.Sealed,
					typeof(Object), v_tiposInterface, p_callback);

			// v_campos[0] holds the transaction and v_campos[1] the SQL text; MoveNextSql reads
			// both.
			Campo[] v_campos = p_parametros
				.Select(p_parametro => v_enumerador.DefinirCampo(p_parametro.Name + "_", p_parametro.ParameterType, FieldAttributes.Private))
				.ToArray();
			Campo v_estado = v_enumerador.DefinirCampo("estado_", typeof(int), FieldAttributes.Private);
			Type v_tipoItem = p_tipoResultado.GetGenericArguments()[0];
			Campo v_current = v_enumerador.DefinirCampo("current_", v_tipoItem, FieldAttributes.Private);
			Campo v_comando = v_enumerador.DefinirCampo("command_", typeof(IDbCommand), FieldAttributes.Private);
			Campo v_dataReader = v_enumerador.DefinirCampo("dataReader_", typeof(IDataReader), FieldAttributes.Private);

			//---------------------------------------------------------
			#region Acción
			Constructor v_constructor =
				new Constructor(
					MethodAttributes.Public | MethodAttributes.HideBySig,
					CallingConventions.Standard,
					v_enumerador.builder,
					p_parametros.Select(p_parametro => p_parametro.ParameterType).ToArray(),
					p_this =>
						Sentencia.Nop()
							.Luego(p_parametros
								.Zip(v_campos, (p_parametro, p_campo) => Sentencia.Asignacion(Expresion.Campo(p_this, p_campo), Expresion.Parametro(p_parametro, p_parametro.Position + 1))))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_estado), Expresion.Entero(0)))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_current), Expresion.Nulo))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_comando), Expresion.Nulo))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_dataReader), Expresion.Nulo))
							.Luego(Sentencia.Return())
					);
			v_enumerador.Insertar(v_constructor);
			#endregion

			#region Métodos y propiedades de la interfaz IEnumerator
			v_enumerador.Insertar(
				new Propiedad("Current", System.Reflection.PropertyAttributes.None,
					new Metodo("get_Current",
						MethodAttributes.Private | MethodAttributes.SpecialName |
						MethodAttributes.HideBySig | MethodAttributes.Final |
						MethodAttributes.Virtual | MethodAttributes.NewSlot,
						typeof(Object),
						DefinicionParametroMetodo.ParametrosVacios,
						p_this => Sentencia
							.Return(Expresion.Campo(p_this, v_current)))
						.Sobrecarga(typeof(IEnumerator).GetProperty("Current").GetGetMethod())));
			v_enumerador.Insertar(
				new Metodo("Reset",
					MethodAttributes.Public | MethodAttributes.Virtual |
					MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
					typeof(void),
					DefinicionParametroMetodo.ParametrosVacios,
					p_this => Sentencia
						.Throw(Expresion.Instancia(typeof(NotSupportedException)))
						.Luego(Sentencia.Return())));
			#endregion

			#region Métodos y propiedades de la interfaz IEnumerator<>
			v_enumerador.Insertar(
				new Propiedad("Current", System.Reflection.PropertyAttributes.None,
					new Metodo("get_Current",
						MethodAttributes.Private | MethodAttributes.SpecialName |
						MethodAttributes.HideBySig | MethodAttributes.Final |
						MethodAttributes.Virtual | MethodAttributes.NewSlot,
						v_tipoItem,
						DefinicionParametroMetodo.ParametrosVacios,
						p_this => Sentencia
							.Return(Expresion.Campo(p_this, v_current)))
							.Sobrecarga(v_tipoEnumerador.GetProperty("Current").GetGetMethod())));
			#endregion

			#region IEnumerator
			// No configuration reaches this method, so tracing in this variant does not depend on
			// Traza.
			FactoriaMetodosOracleClient.CrearMetodo__IEnumerator_MoveNextSql(p_tipos, p_nombreFuncion, p_tipoResultado, p_parametros, p_tipoElemento, v_enumerador, v_campos, v_estado, v_current, v_comando, v_dataReader);
			#endregion

			#region Métodos y propiedades de la interfaz IEnumerable
			v_enumerador.Insertar(
				new Metodo("GetEnumerator",
					MethodAttributes.Public | MethodAttributes.Virtual |
					MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
					typeof(IEnumerator),
					DefinicionParametroMetodo.ParametrosVacios,
					p_this => Sentencia
						.Throw(Expresion.Instancia(typeof(NotSupportedException)))
						.Luego(Sentencia.Return())));
			#endregion

			#region Métodos y propiedades de la interfaz IEnumerable<>
			v_enumerador.Insertar(
				new Metodo("GetEnumerator",
				MethodAttributes.Public | MethodAttributes.Virtual |
				MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
				v_tipoEnumerador,
				DefinicionParametroMetodo.ParametrosVacios,
				p_this => Sentencia
					.Return(Expresion.Instancia(v_constructor, v_campos.Select(p_campo => Expresion.Campo(p_this, p_campo)).ToArray())))
					.Sobrecarga(v_tipoEnumerable.GetMethod("GetEnumerator")));
			#endregion

			#region IDisposable
			v_enumerador.Insertar(
				new Metodo("Dispose",
				MethodAttributes.Public | MethodAttributes.Virtual |
				MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
				typeof(void),
				DefinicionParametroMetodo.ParametrosVacios,
				p_this => Sentencia
					.Si(
						Expresion.No(Expresion.Igual(Expresion.Campo(p_this, v_dataReader), Expresion.Nulo)),
						Sentencia
							.Llamada(Expresion.Campo(p_this, v_dataReader), "Dispose", typeof(IDisposable))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_dataReader), Expresion.Nulo)))
					.Luego(Sentencia.Si(
						Expresion.No(Expresion.Igual(Expresion.Campo(p_this, v_comando), Expresion.Nulo)),
						Sentencia
							.Llamada(Expresion.Campo(p_this, v_comando), "Dispose", typeof(IDisposable))
							.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, v_comando), Expresion.Nulo))))
					.Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format("<<< {0}()", p_nombreFuncion))))
					.Luego(Sentencia.Return())));
			#endregion
		}

		/// <summary>
		/// Emits MoveNext for SQL text. In state 0 it builds a Text command whose CommandText is
		/// the second field and binds the later parameters by name. It then calls
		/// OleDbCommandExtensions.ConvertNamedParametersToPositionalParameters, runs ExecuteReader,
		/// stores command and reader, writes the header traces and sets state 1. Each call reads
		/// one row and traces its values whatever the configuration; unlike the stored-procedure
		/// path, Read exceptions are not wrapped.
		/// </summary>
		private static void CrearMetodo__IEnumerator_MoveNextSql(IDictionary<Type, IDescriptorTipo> p_tipos, String p_nombreFuncion, Type p_tipoResultado, ParameterInfo[] p_parametros,
			Type p_tipoElemento, Tipo p_enumerador,
			Campo[] p_campos, Campo p_estado, Campo p_current, Campo p_comando, Campo p_dataReader)
		{
			#region Variables exteriores
			Expresiones.Variable v_comando = new Expresiones.Variable(typeof(IDbCommand));
			Expresiones.Variable v_transaccion = new Expresiones.Variable(typeof(IDbTransaction));
			Expresiones.Variable v_coleccionParametros = new Expresiones.Variable(typeof(IDataParameterCollection));
			Expresiones.Variable v_sql = new Expresiones.Variable(typeof(String));
			Expresiones.Variable v_crono = new Expresiones.Variable(typeof(Stopwatch));
			PropertyInfo[] v_propiedades = p_tipoResultado.GetGenericArguments()
				.SelectMany(p_interfazElemento => p_interfazElemento.GetProperties())
				.ToArray();
			Expresiones.Variable v_dataReader = new Expresiones.Variable(typeof(IDataReader));
			// Entry 0 here is still the SQL parameter, and the binding step skips it again, so
			// only delegate parameters 3..n become database parameters, each named after its
			// delegate parameter. For (t, sql, id) only "id" is bound.
			var v_parametros = p_parametros.Skip(1)
				.Zip(p_campos.Skip(1), (p_parametro, p_campo) => new { Parametro = p_parametro, Campo = p_campo, ParametroBd = new Expresiones.Variable(typeof(IDataParameter)), Descriptor = FactoriaMetodosOracleClient.ObtenerDescriptor(p_tipos, p_parametro.ParameterType) })
				.ToArray();
			Expresiones.Variable v_resultado = new Expresiones.Variable(typeof(Boolean));
			#endregion

			//---------------------------------------------------------
			#region Acción
			p_enumerador.Insertar(
				new Metodo("MoveNext",
					MethodAttributes.Public | MethodAttributes.Virtual |
					MethodAttributes.HideBySig | MethodAttributes.Final | MethodAttributes.NewSlot,
					typeof(Boolean),
					DefinicionParametroMetodo.ParametrosVacios,
					p_this =>
					{
						// Prepara y ejecuta la consulta
						ISentencia v_inicio =
							Sentencia.LuegoSi(
								Sentencia.LuegoSi(
									Sentencia
										.Asignacion(v_transaccion, Expresion.Campo(p_this, p_campos[0]))
										.Luego(Sentencia.Asignacion(v_sql, Expresion.Campo(p_this, p_campos[1])))
										.Luego(Sentencia.Asignacion(v_comando, Expresion.Llamada(Expresion.Propiedad(v_transaccion, "Connection", typeof(IDbTransaction)), "CreateCommand", typeof(IDbConnection))))
										.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "Connection", typeof(IDbCommand)), Expresion.Propiedad(v_transaccion, "Connection", typeof(IDbTransaction))))
										.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "Transaction", typeof(IDbCommand)), v_transaccion))
										.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "CommandType", typeof(IDbCommand)), Expresion.Entero((Int32)CommandType.Text)))
										.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "CommandText", typeof(IDbCommand)), v_sql))
										.Luego(Sentencia.Asignacion(v_coleccionParametros, Expresion.Propiedad(v_comando, "Parameters", typeof(IDbCommand))))
										.Luego(v_parametros.Skip(1).Select(p_parametro =>
											Sentencia
												.Asignacion(p_parametro.ParametroBd, Expresion.Llamada(v_comando, "CreateParameter", typeof(IDbCommand)))
												.Luego(Sentencia.Llamada(v_coleccionParametros, "Add", typeof(IList), p_parametro.ParametroBd))
												.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, "ParameterName", typeof(IDataParameter)), Expresion.Texto(p_parametro.Parametro.Name)))
												.Luego(DescriptorTipo.InicializacionParametroBd(p_parametro.Descriptor, p_parametro.ParametroBd, p_parametro.Parametro))
												.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, "Value", typeof(IDataParameter)), p_parametro.Descriptor.ComoValorBd(Expresion.Campo(p_this, p_parametro.Campo))))))
										.Luego(Sentencia.Llamada("ConvertNamedParametersToPositionalParameters", typeof(OleDbCommandExtensions), v_comando))
										.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, p_comando), v_comando)),
									p_parametros.Skip(1).Any(),
									() => Sentencia.Llamada("WriteLine", typeof(Trace),
										Expresion.Llamada("Format", typeof(String),
											Expresion.Propiedad("InvariantCulture", typeof(CultureInfo)),
											Expresion.Texto(String.Format(">>> {0}({1})", p_nombreFuncion, p_parametros.Skip(1).Select((parameterInfo, index) => parameterInfo.IsDefined(typeof(OutAttribute), false) ? parameterInfo.Name : String.Format(ObtenerDescriptor(p_tipos, parameterInfo.ParameterType).FormatoLiteral, "{" + index + "}")).Aggregate((a, b) => a + ", " + b))),
											Expresion.Array<Object>(p_campos.Skip(1).Select(p_campo => Expresion.ComoReferencia(Expresion.Campo(p_this, p_campo))).ToArray())))),
								!p_parametros.Skip(1).Any(),
								() => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format(">>> {0}()", p_nombreFuncion))))
								.Luego(Sentencia.Asignacion(v_dataReader, Expresion.Llamada(v_comando, "ExecuteReader", typeof(IDbCommand))))
								.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, p_dataReader), v_dataReader))
								.Luego(Sentencia.Asignacion(v_crono, Expresion.Llamada("StartNew", typeof(Stopwatch))))
								.Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format("    {0}", v_propiedades.Select((propertyInfo, index) => propertyInfo.Name).Aggregate((a, b) => a + "\t" + b)))))
								.Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format("    {0}", v_propiedades.Select((propertyInfo, index) => new String('-', propertyInfo.Name.Length)).Aggregate((a, b) => a + "\t" + b)))))
								.Luego(Sentencia.Asignacion(Expresion.Campo(p_this, p_estado), Expresion.Entero(1)));

						// Lee el siguiente registro
						ISentencia v_lectura =
							Sentencia
								.Si(
									Expresion.Igual(Expresion.Campo(p_this, p_estado), Expresion.Entero(0)),
									v_inicio,
									Sentencia
										.Asignacion(v_comando, Expresion.Campo(p_this, p_comando))
										.Luego(Sentencia.Asignacion(v_dataReader, Expresion.Campo(p_this, p_dataReader))))
								.Luego(Sentencia.Asignacion(v_resultado, Expresion.Llamada(Expresion.Campo(p_this, p_dataReader), "Read", typeof(IDataReader))))
								.Luego(Sentencia.Si(Expresion.No(v_resultado), Sentencia.Return(Expresion.Entero(0))))
								.Luego(Sentencia.Llamada("WriteLine", typeof(Trace),
									Expresion.Llamada("Format", typeof(String),
										Expresion.Propiedad("InvariantCulture", typeof(CultureInfo)),
										Expresion.Texto(String.Format("    {0}", v_propiedades.Select((propertyInfo, index) => "{" + index + "}").Aggregate((a, b) => a + "\t" + b))),
										Expresion.Array<Object>(v_propiedades.Select((p_propiedad, p_indice) => Expresion.Llamada(v_dataReader, "get_Item", typeof(IDataRecord), Expresion.Entero(p_indice))).ToArray()))));

						// The element is built in one of two ways. For
						// IEnumerable<Funcion.IProxyDataRecord> the reader itself is passed to the
						// element constructor. For any other T each column is converted by its
						// property's descriptor, as in the stored-procedure path. The two
						// conditions are complementary, so exactly one assignment is emitted
						// before returning true.
						return
							Sentencia.LuegoSi(
								Sentencia.LuegoSi(
									v_lectura,
									p_tipoResultado != typeof(IEnumerable<Funcion.IProxyDataRecord>),
									() =>
									{
										var v_propiedades_ = v_propiedades.Select((p_propiedad, p_indice) => new { Descriptor = FactoriaMetodosOracleClient.ObtenerDescriptor(p_tipos, p_propiedad.PropertyType), Posicion = p_indice }).ToArray();
										return Sentencia.Asignacion(Expresion.Campo(p_this, p_current), Expresion.Instancia(p_tipoElemento, v_propiedades_.Select(p_propiedad => Expresion.ComoValorNet(Expresion.Llamada(v_dataReader, "get_Item", typeof(IDataRecord), Expresion.Entero(p_propiedad.Posicion)), p_propiedad.Descriptor)).ToArray()));
									}),
								p_tipoResultado == typeof(IEnumerable<Funcion.IProxyDataRecord>),
								() => Sentencia.Asignacion(Expresion.Campo(p_this, p_current), Expresion.Instancia(p_tipoElemento, v_dataReader)))
								.Luego(Sentencia.Return(Expresion.Entero(1)));
					}));
			#endregion
		}
		#endregion

		#region Ejecución de comandos que devuelven sólo información de estado
		/// <summary>
		/// Emits the body for non-sequence returns; the procedure runs once per call. It traces the
		/// call, starts a stopwatch and creates a command on the transaction's connection. For
		/// non-void methods it binds a ReturnValue parameter first, then each delegate parameter by
		/// name with its direction. It executes the command, copies out and ref values back into
		/// the delegate's arguments, reads the return value, disposes the command, and traces
		/// outputs, result and elapsed time.
		/// </summary>
		private static MetodoDinamico CrearMetodoNonQuery(IDictionary<Type, IDescriptorTipo> p_tipos, String p_nombreFuncion, MethodInfo p_metodo, ParameterInfo[] p_parametros, Funcion.Config p_config)
		{
			#region Variables exteriores
			// Stands for the delegate's first argument; its Connection both creates the command
			// and is assigned as the command's Connection.
			Expresiones.ParametroTransaccion v_transaccion = new Expresiones.ParametroTransaccion();

			// Skips the transaction; each entry pairs the parameter expression with a fresh
			// IDataParameter local and its descriptor.
			var v_parametros = p_parametros.Skip(1)
				.Select(p_parametro => new { Parametro = Expresion.Parametro(p_parametro), ParametroBd = new Expresiones.Variable(typeof(IDataParameter)),
					Descriptor = FactoriaMetodosOracleClient.ObtenerDescriptor(p_tipos, p_parametro.ParameterType) })
				.ToArray();
			// Out and ref parameters; this lazy sequence is enumerated twice, once to copy values
			// back after execution and once to trace them.
			var v_parametrosDeSalida = v_parametros.Where(p_parametro => p_parametro.Parametro.DeSalida || p_parametro.Parametro.DeEntradaSalida);

			Expresiones.Variable v_resultado = null;
			IDescriptorTipo v_descriptorResultado = null;
			Expresiones.Variable v_parametroResultado = null;
			// Only non-void methods get a result descriptor, local and ReturnValue parameter; for
			// void methods all three stay null.
			if (!p_metodo.ReturnType.Equals(typeof(void)))
			{
				v_descriptorResultado = ObtenerDescriptor(p_tipos, p_metodo.ReturnType);
				v_resultado = new Expresiones.Variable(p_metodo.ReturnType);
				v_parametroResultado = new Expresiones.Variable(typeof(IDataParameter));
			}

			// The command is created after the entry trace. On success it is disposed after
			// execution; on failure the catch around preparation and execution disposes it, sets
			// it to null and rethrows, so the exit traces run only on success. A failing
			// ExecuteNonQuery is first traced as "Error <type> al ejecutar <name>:" with message
			// and stack trace, then "!!! <name>()".
			Expresiones.Variable v_comando = new Expresiones.Variable(typeof(IDbCommand));
			Expresiones.Variable v_coleccionParametros = new Expresiones.Variable(typeof(IDataParameterCollection));
			Expresiones.Variable v_crono = new Expresiones.Variable(typeof(Stopwatch));
			#endregion

			//---------------------------------------------------------
			#region Acción
			Func<This, ISentencia> v_accion =
				p_this =>
				{
					// Prepara el comando con sus parámetros y lo ejecuta
					ISentencia v_preparacion =
						Sentencia.LuegoSi(
							Sentencia
								.Asignacion(Expresion.Propiedad(v_comando, "Connection", typeof(IDbCommand)), Expresion.Propiedad(v_transaccion, "Connection", typeof(IDbTransaction)))
								.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "Transaction", typeof(IDbCommand)), v_transaccion))
								.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "CommandType", typeof(IDbCommand)), Expresion.Entero((Int32)CommandType.StoredProcedure)))
								.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, "CommandText", typeof(IDbCommand)), Expresion.Texto(p_nombreFuncion)))
								.Luego(Sentencia.Asignacion(v_coleccionParametros, Expresion.Propiedad(v_comando, "Parameters", typeof(IDbCommand)))),
							!p_metodo.ReturnType.Equals(typeof(void)),
							() => Sentencia
								.Asignacion(v_parametroResultado, Expresion.Llamada(v_comando, "CreateParameter", typeof(IDbCommand)))
								.Luego(Sentencia.Llamada(v_coleccionParametros, "Add", typeof(IList), v_parametroResultado))
								.Luego(DescriptorTipo.InicializacionParametroBd(v_descriptorResultado, v_parametroResultado, p_metodo.ReturnParameter))
								.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_parametroResultado, "Direction", typeof(IDataParameter)), Expresion.Entero((Int32)ParameterDirection.ReturnValue))))
							.Luego(v_parametros.Select(p_parametro =>
								Sentencia.LuegoSi(
									Sentencia
										.Asignacion(p_parametro.ParametroBd, Expresion.Llamada(v_comando, "CreateParameter", typeof(IDbCommand)))
										.Luego(Sentencia.Llamada(v_coleccionParametros, "Add", typeof(IList), p_parametro.ParametroBd))
										.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, "ParameterName", typeof(IDataParameter)), Expresion.Texto(p_parametro.Parametro.Nombre)))
										.Luego(p_parametro.Descriptor.InicializacionParametroBd(p_parametro.ParametroBd, p_parametro.Parametro))
										.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, "Direction", typeof(IDataParameter)), Expresion.Entero((Int32)ObtenerDireccionParametroBd(p_parametro.Parametro)))),
									p_parametro.Parametro.DeEntrada || p_parametro.Parametro.DeEntradaSalida,
									() => Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, "Value", typeof(IDataParameter)), p_parametro.Descriptor.ComoValorBd(p_parametro.Parametro)))))
							.Luego(Sentencia.Try(
								Sentencia.Llamada(v_comando, "ExecuteNonQuery", typeof(IDbCommand)),
								Sentencia.Catch<Exception>(p_excepcion =>
									Sentencia
										.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(String),
											Expresion.Texto(String.Format("Error {{0}} al ejecutar {0}:\n{{1}}\n{{2}}", p_nombreFuncion)),
											Expresion.Llamada(p_excepcion, "GetType", typeof(Object)),
											Expresion.Propiedad(p_excepcion, "Message", typeof(Exception)),
											Expresion.Propiedad(p_excepcion, "StackTrace", typeof(Exception))))
										.Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format("!!! {0}()", p_nombreFuncion))))
										.Luego(Sentencia.Rethrow()))))
							.Luego(v_parametrosDeSalida.Select(p_parametro => Sentencia.Asignacion(p_parametro.Parametro, Expresion.ComoValorNet(Expresion.Propiedad(p_parametro.ParametroBd, "Value", typeof(IDataParameter)), p_parametro.Descriptor))));

					// Si hay un error, libera el comando y relanza la excepción
					ISentencia v_ejecucion =
						Sentencia.Try(
							Sentencia.LuegoSi(
								v_preparacion,
								!p_metodo.ReturnType.Equals(typeof(void)),
								() => Sentencia.Asignacion(v_resultado, Expresion.ComoValorNet(Expresion.Propiedad(v_parametroResultado, "Value", typeof(IDataParameter)), v_descriptorResultado)))
								.Luego(Sentencia.Catch<Exception>(p_excepcion =>
									Sentencia
										.Llamada(v_comando, "Dispose", typeof(IDisposable))
										.Luego(Sentencia.Asignacion(v_comando, Expresion.Nulo))
										.Luego(Sentencia.Rethrow()))));

					// The entry trace shows inputs as literals, out parameters by name and ref
					// parameters as name:=literal. For input id, out total and ref saldo with
					// FormatoLiteral "{0}", the template is ">>> P({0}, total, saldo:={2})".
					// Output-only slots pass null in the argument array so indices stay aligned.
					// Doubled braces survive the first format: "<<< {0}() = {1}   // Tiempo
					// transcurrido: {{1}}" becomes "<<< P() = {0}   // Tiempo transcurrido: {1}",
					// filled later with the result and the elapsed time.
					return
						Sentencia.LuegoSi(
							Sentencia.LuegoSi(
								Sentencia.LuegoSi(
									Sentencia.LuegoSi(
										Sentencia.Nop(),
										v_parametros.Any(),
										() => Sentencia.Llamada("WriteLine", typeof(Trace),
											Expresion.Llamada("Format", typeof(String),
												Expresion.Propiedad("InvariantCulture", typeof(CultureInfo)),
												Expresion.Texto(String.Format(">>> {0}({1})", p_nombreFuncion, v_parametros.Select((p_parametro, p_indice) => p_parametro.Parametro.DeSalida || p_parametro.Parametro.DeEntradaSalida ? p_parametro.Parametro.Nombre + (p_parametro.Parametro.DeEntradaSalida ? ":=" + String.Format(p_parametro.Descriptor.FormatoLiteral, "{" + p_indice + "}") : "") : String.Format(p_parametro.Descriptor.FormatoLiteral, "{" + p_indice + "}")).Aggregate((a, b) => a + ", " + b))),
												Expresion.Array<Object>(v_parametros.Select(p_parametro => !p_parametro.Parametro.DeEntrada && !p_parametro.Parametro.DeEntradaSalida ? (IExpresion)Expresion.Nulo : p_parametro.Descriptor.ComoValorBd(p_parametro.Parametro)).ToArray())))),
									!v_parametros.Any(),
									() => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(String.Format(">>> {0}()", p_nombreFuncion))))
									.Luego(Sentencia.Asignacion(v_crono, Expresion.Llamada("StartNew", typeof(Stopwatch))))
									.Luego(Sentencia.Asignacion(v_comando, Expresion.Llamada(Expresion.Propiedad(v_transaccion, "Connection", typeof(IDbTransaction)), "CreateCommand", typeof(IDbConnection))))
									.Luego(v_ejecucion)
									.Luego(Sentencia.Llamada(v_comando, "Dispose", typeof(IDisposable)))
									.Luego(Sentencia.Asignacion(v_comando, Expresion.Nulo))
									.Luego(Sentencia.Llamada(v_crono, "Stop", typeof(Stopwatch)))
									.Luego(v_parametrosDeSalida.Select(p_parametro =>
										Sentencia.Llamada("WriteLine", typeof(Trace),
											Expresion.Llamada("Format", typeof(String),
												Expresion.Propiedad("InvariantCulture", typeof(CultureInfo)),
												Expresion.Texto(String.Format("    {0} = {1}", p_parametro.Parametro.Nombre, String.Format(p_parametro.Descriptor.FormatoLiteral, "{0}"))),
												Expresion.Array<Object>(new IExpresion[] { Expresion.ComoReferencia(Expresion.ComoValorNet(Expresion.Propiedad(p_parametro.ParametroBd, "Value", typeof(IDataParameter)), p_parametro.Descriptor)) }))))),
								!p_metodo.ReturnType.Equals(typeof(void)),
								() => Sentencia.Llamada("WriteLine", typeof(Trace),
									Expresion.Llamada("Format", typeof(String),
										Expresion.Propiedad("InvariantCulture", typeof(CultureInfo)),
										Expresion.Texto(String.Format("<<< {0}() = {1}   // Tiempo transcurrido: {{1}}", p_nombreFuncion, String.Format(v_descriptorResultado.FormatoLiteral, "{0}"))),
										Expresion.Array<Object>(new IExpresion[] { Expresion.ComoReferencia(Expresion.ComoValorNet(Expresion.Propiedad(v_parametroResultado, "Value", typeof(IDataParameter)), v_descriptorResultado)), Expresion.ComoReferencia(Expresion.Propiedad(v_crono, "Elapsed", typeof(Stopwatch))) })))),
							p_metodo.ReturnType.Equals(typeof(void)),
							() => Sentencia.Llamada("WriteLine", typeof(Trace),
								Expresion.Llamada("Format", typeof(String),
									Expresion.Texto(String.Format("<<< {0}()   // Tiempo transcurrido: {{0}}", p_nombreFuncion)),
									Expresion.ComoReferencia(Expresion.Propiedad(v_crono, "Elapsed", typeof(Stopwatch))))))
							.Luego(Sentencia.Return(v_resultado));
				};
			// Built directly on the delegate's Invoke signature; unlike the sequence path, no
			// dynamic assembly is created here.
			MetodoDinamico v_metodoDinamico = new MetodoDinamico(p_metodo, v_accion);
			#endregion

			return v_metodoDinamico;
		}

		/// <summary>
		/// Maps the parameter's Direccion flags to ADO.NET directions: Entrada gives Input, Salida
		/// gives Output and both flags together give InputOutput. Any other combination also
		/// becomes InputOutput.
		/// </summary>
		private static System.Data.ParameterDirection ObtenerDireccionParametroBd(Expresiones.IParametro p_parametro)
		{
			System.Data.ParameterDirection v_resultado;
			switch (p_parametro.Direccion)
			{
				case Expresiones.Direccion.Entrada:
					v_resultado = System.Data.ParameterDirection.Input;
					break;

				case Expresiones.Direccion.Salida:
					v_resultado = System.Data.ParameterDirection.Output;
					break;

				case Expresiones.Direccion.Entrada | Expresiones.Direccion.Salida:
					v_resultado = System.Data.ParameterDirection.InputOutput;
					break;

				default:
					v_resultado = System.Data.ParameterDirection.InputOutput;
					break;
			}
			return v_resultado;
		}
		#endregion
		#endregion
	}
}
