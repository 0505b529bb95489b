/*
 * Builds delegates at run time that call database stored procedures or SQL text through
 * IDbCommand, using the emitting helpers Ensamblado, Tipo, Metodo, Sentencia and Expresion. A
 * delegate type's Invoke signature drives the whole process. Its first parameter is taken as the
 * IDbTransaction, the remaining parameters become command parameters, and the return type picks
 * the shape of the generated code. An IEnumerable<T> result gets a collectible assembly holding an
 * element class that implements T, plus an enumerator class whose MoveNext opens a data reader
 * lazily and maps each row by column position. Any other result gets one method that runs
 * ExecuteNonQuery and copies output and return values back. The IDescriptorTipo dictionary
 * supplies per-type parameter setup, value conversion and trace formatting.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

namespace Dalrazo.Rf.Componentes.Bd.OleDb
{
	/// <summary>
	/// Holds no state of its own. Each factory closure captures only the descriptor dictionary and
	/// the connection-type text, so a returned factory can be called many times. Every enumerable
	/// request emits a new assembly.
	/// </summary>
	internal static class FactoriaMetodosOleDb
	{
		/// <summary>
		/// Returns a factory that turns a delegate type and its Funcion.Config into an
		/// implementation of that delegate. The connection-type text is captured here and forwarded
		/// to Crear on every call.
		/// </summary>
		public static Func<Type, Funcion.Config, Delegate> CrearFactoria(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, string p_tipoConexion)
		{
			return (p_tipoDelegado, p_config) => Crear(p_tipos, p_tipoDelegado, p_config, p_tipoConexion);
		}

		/// <summary>
		/// Reads the delegate's Invoke method to learn the parameter list and the return type. The
		/// procedure name comes from a NombreAttribute on the delegate type when there is one,
		/// otherwise from the type's own name. Example: a delegate type ListarClientes without the
		/// attribute calls the procedure ListarClientes.
		/// </summary>
		private static Delegate Crear(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, Type p_tipoDelegado, Funcion.Config p_config, string p_tipoConexion)
		{
			var v_metodo = p_tipoDelegado.GetMethod("Invoke");
			// SingleOrDefault returns null when the attribute is absent and throws if it appears
			// more than once on the type.
			var v_atributo = (NombreAttribute) p_tipoDelegado.GetCustomAttributes(typeof(NombreAttribute), false).SingleOrDefault();
			var v_nombreFuncion = v_atributo == null ? p_tipoDelegado.Name : v_atributo.Nombre;
			var v_tipoResultado = v_metodo.ReturnType;
			var v_parametros = v_metodo.GetParameters();
			MetodoDinamico v_metodoDinamico;

			// Only a constructed IEnumerable<> return counts as a query. Types such as List<T> or
			// IList<T> fail the generic-definition test and take the non-query path, as does any
			// scalar or void result.
			if(v_tipoResultado.IsGenericType && v_tipoResultado.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>))
				v_metodoDinamico = CrearMetodoEnumerable(p_tipos, v_nombreFuncion, p_tipoDelegado, v_metodo, v_tipoResultado, v_parametros, p_config);
			else
				v_metodoDinamico = CrearMetodoNonQuery(p_tipos, v_nombreFuncion, v_metodo, v_parametros, p_config);

			// The emitted method is turned into an instance of the same delegate type that was
			// described, and that instance is what the factory returns.
			var v_delegado = v_metodoDinamico.GenerarDelegado(p_tipoDelegado);

			return v_delegado;
		}

		/// <summary>
		/// Variant factory for delegates whose second parameter carries SQL text. The extra
		/// delegate argument p_sql is never invoked in this file; only its method's parameter names
		/// are read, to name the command parameters.
		/// </summary>
		public static Func<Delegate, Type, Funcion.Config, Delegate> CrearFactoriaSql(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, string p_tipoConexion)
		{
			return (p_sql, p_tipoDelegado, p_config) => CrearSql(p_tipos, p_sql, p_tipoDelegado, p_config, p_tipoConexion);
		}

		/// <summary>
		/// Same shape as Crear but without the NombreAttribute lookup. The trace name is built
		/// later from the delegate type name plus _Sql.
		/// </summary>
		private static Delegate CrearSql(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, Delegate p_sql, Type p_tipoDelegado, Funcion.Config p_config, string p_tipoConexion)
		{
			var v_metodo = p_tipoDelegado.GetMethod("Invoke");
			var v_tipoResultado = v_metodo.ReturnType;
			var v_parametros = v_metodo.GetParameters();
			MetodoDinamico v_metodoDinamico;

			// An IEnumerable<T> result produces a reader-backed enumerator that runs the SQL text
			// passed as the delegate's second argument.
			if(v_tipoResultado.IsGenericType && v_tipoResultado.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>))
				v_metodoDinamico = CrearMetodoEnumerableSql(p_tipos, p_sql, p_tipoDelegado, v_metodo, v_tipoResultado, v_parametros, p_config);
			else
				throw new NotImplementedException();

			var v_delegado = v_metodoDinamico.GenerarDelegado(p_tipoDelegado);

			return v_delegado;
		}
		
		/// <summary>
		/// Maps a CLR type to its descriptor. A type with no entry makes the dictionary indexer
		/// throw KeyNotFoundException while the code is being generated, before any delegate runs.
		/// </summary>
		private static IDescriptorTipo ObtenerDescriptor(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, Type p_tipo)
		{
			// ref and out parameters arrive as by-ref types. Example: a ref int parameter has type
			// Int32&, and its element type Int32 is the key actually looked up.
			if(p_tipo.IsByRef)
				p_tipo = p_tipo.GetElementType();

			var v_descriptor = p_tipos[p_tipo];

			return v_descriptor;
		}

		/// <summary>
		/// Builds the stored-procedure enumerable path inside one collectible assembly;
		/// RunAndCollect lets the runtime unload it once nothing uses it. The assembly holds an
		/// element type and an enumerator type, both named after the delegate type. The two type
		/// definitions are nested through callbacks, and v_metodoDinamico is assigned only in the
		/// innermost one.
		/// </summary>
		private static MetodoDinamico CrearMetodoEnumerable(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, string p_nombreFuncion, Type p_tipoDelegado, System.Reflection.MethodInfo p_especificacionMetodo, Type p_tipoResultado, System.Reflection.ParameterInfo[] p_parametros, Funcion.Config p_config)
		{
			// Names derive from the delegate type name. For a delegate ListarClientes the types
			// are ListarClientes_Item and ListarClientes_Enumerador inside
			// ListarClientes_Ensamblado.
			var v_ensamblado = new Ensamblado(p_tipoDelegado.Name + "_Ensamblado", AssemblyBuilderAccess.RunAndCollect);
			var v_modulo = v_ensamblado.DefinirModulo(p_tipoDelegado.Name + "_Modulo");
			MetodoDinamico v_metodoDinamico = null;

			// The element type must exist before the enumerator, whose MoveNext constructs it.
			// CrearTipoEnumerador therefore runs inside CrearTipoElemento's callback and receives
			// the element type as its argument.
			CrearTipoElemento(v_modulo, p_tipoDelegado, p_tipoResultado, p_config, p_tipoElemento =>
			CrearTipoEnumerador(p_tipos, v_modulo, p_nombreFuncion, p_tipoDelegado, p_parametros, p_tipoResultado, p_tipoElemento, p_config, p_tipoEnumerador =>
			{
				// Stands for the delegate's first argument, the transaction, which the enumerator
				// stores in its first field.
				var v_transaccion = new ParametroTransaccion();
				// DefaultIfEmpty on an empty sequence yields just the transaction placeholder, and
				// the delegate's parameters after the first are appended to it. For a delegate
				// (IDbTransaction t, int a, string b) the list is [transaction, a, b]. That
				// matches the enumerator constructor, whose parameter types are the delegate's in
				// the same order.
				var v_parametros = Enumerable.Empty<IParametro>().DefaultIfEmpty(v_transaccion).Concat(p_especificacionMetodo.GetParameters().Skip(1).Select(p_info => Expresion.Parametro(p_info)).Cast<IParametro>()).ToArray();
				
				// The generated delegate body only constructs the enumerator. No command runs
				// until the caller first calls MoveNext.
				v_metodoDinamico = new MetodoDinamico(p_especificacionMetodo, p_this => Sentencia.Return(Expresion.Instancia(p_tipoEnumerador, v_parametros)));
			}));

			// The returned MetodoDinamico is whatever the innermost callback stored, so this
			// method relies on that callback having run by the time Generar returns.
			v_ensamblado.Generar();

			return v_metodoDinamico;
		}

		/// <summary>
		/// Emits a class that is both the IEnumerable&lt;T&gt; and its IEnumerator&lt;T&gt;. Its
		/// state is one field per delegate parameter (name plus a trailing underscore), plus
		/// estado_, current_, command_ and dataReader_. GetEnumerator copies the parameter fields
		/// into a fresh instance, so each foreach starts at estado_ 0 and executes the procedure
		/// again.
		/// </summary>
		private static void CrearTipoEnumerador(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, Modulo p_modulo, string p_nombreFuncion, Type p_tipoDelegado, System.Reflection.ParameterInfo[] p_parametros, Type p_tipoResultado, Type p_tipoElemento, Funcion.Config p_config, Action<Type> p_callback)
		{
			// The result's single generic argument T closes both IEnumerator<> and IEnumerable<>.
			// For IEnumerable<IFila> these become IEnumerator<IFila> and IEnumerable<IFila>.
			var v_tipoEnumerador = typeof(System.Collections.Generic.IEnumerator<>).MakeGenericType(p_tipoResultado.GetGenericArguments());
			var v_tipoEnumerable = typeof(System.Collections.Generic.IEnumerable<>).MakeGenericType(p_tipoResultado.GetGenericArguments());
			// IEnumerator<T> inherits IEnumerator and IDisposable, and IEnumerable<T> inherits
			// IEnumerable, so all five are declared and given methods below. A foreach loop calls
			// the Dispose emitted here when it ends.
			var v_interfaces = new Type[] {
				v_tipoEnumerador,
				typeof(System.Collections.IEnumerator),
				v_tipoEnumerable,
				typeof(System.Collections.IEnumerable),
				typeof(System.IDisposable)
			};
			// The callback receives the enumerator type; it is where the delegate body that
			// constructs the enumerator is built.
			var v_enumerador = p_modulo.DefinirTipo(p_tipoDelegado.Name + "_Enumerador", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass, typeof(object), v_interfaces, p_callback);

			// Field order matches delegate parameter order, and MoveNext relies on it: index 0
			// holds the transaction and the rest feed the command parameters.
			var v_campos = p_parametros.Select(p_parametro => v_enumerador.DefinirCampo(p_parametro.Name + "_", p_parametro.ParameterType, System.Reflection.FieldAttributes.Private)).ToArray();
			// Is 0 until the first MoveNext opens the reader and 1 afterwards. MoveNext branches
			// on this value to decide whether to execute the command.
			var v_estado = v_enumerador.DefinirCampo("estado_", typeof(int), System.Reflection.FieldAttributes.Private);
			// current_ is typed as T itself, while at run time it holds an instance of the
			// generated element class.
			var v_tipoItem = p_tipoResultado.GetGenericArguments()[0];
			var v_current = v_enumerador.DefinirCampo("current_", v_tipoItem, System.Reflection.FieldAttributes.Private);
			// command_ and dataReader_ let later MoveNext calls reuse the same command and reader,
			// and let Dispose release them.
			var v_comando = v_enumerador.DefinirCampo("command_", typeof(IDbCommand), System.Reflection.FieldAttributes.Private);
			var v_dataReader = v_enumerador.DefinirCampo("dataReader_", typeof(IDataReader), System.Reflection.FieldAttributes.Private);
			// The constructor copies argument i into field i. Argument indexes are shifted by one
			// (Position + 1) because argument 0 of an instance constructor is this. All runtime
			// state starts empty, so MoveNext can recognise its first call by estado_ being 0.
			var v_constructor = new Constructor(System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig, System.Reflection.CallingConventions.Standard, v_enumerador.builder, p_parametros.Select(p_parametro => p_parametro.ParameterType).ToArray(), this_ =>
			Sentencia.Nop()
			.Luego(p_parametros.Zip(v_campos, (p_parametro, p_campo) => Sentencia.Asignacion(Expresion.Campo(this_, p_campo), Expresion.Parametro(p_parametro, p_parametro.Position + 1))))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_estado), Expresion.Entero(0)))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_current), Expresion.Nulo))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_comando), Expresion.Nulo))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_dataReader), Expresion.Nulo))
			.Luego(Sentencia.Return())
			);
			v_enumerador.Insertar(v_constructor);

			// Implements the non-generic IEnumerator.Current explicitly: the getter is private and
			// mapped onto the interface method through Sobrecarga. It returns the same current_
			// field as the typed getter.
			v_enumerador.Insertar(new Propiedad("Current", System.Reflection.PropertyAttributes.None, new Metodo("get_Current", System.Reflection.MethodAttributes.Private | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.NewSlot | System.Reflection.MethodAttributes.SpecialName, typeof(object), DefinicionParametroMetodo.ParametrosVacios, this_ => Sentencia.Return(Expresion.Campo(this_, v_current))).Sobrecarga(typeof(System.Collections.IEnumerator).GetProperty("Current").GetGetMethod())));

			// Rewinding is not supported. A new pass has to come from GetEnumerator, which builds
			// a fresh instance.
			v_enumerador.Insertar(new Metodo("Reset", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot | System.Reflection.MethodAttributes.NewSlot, typeof(void), DefinicionParametroMetodo.ParametrosVacios, this_ => Sentencia.Throw(Expresion.Instancia(typeof(NotSupportedException))).Luego(Sentencia.Return())));

			// Typed Current for IEnumerator<T>. It returns the element built by the last
			// successful MoveNext, or null before the first one.
			v_enumerador.Insertar(new Propiedad("Current", System.Reflection.PropertyAttributes.None, new Metodo("get_Current", System.Reflection.MethodAttributes.Private | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.NewSlot | System.Reflection.MethodAttributes.SpecialName, v_tipoItem, DefinicionParametroMetodo.ParametrosVacios, this_ => Sentencia.Return(Expresion.Campo(this_, v_current))).Sobrecarga(v_tipoEnumerador.GetProperty("Current").GetGetMethod())));

			// MoveNext is emitted separately because it needs every field created above. Its
			// argument order for the element constructor must match the property order
			// CrearTipoElemento used.
			CrearMetodo__IEnumerator_MoveNext(p_tipos, p_nombreFuncion, p_tipoResultado, p_parametros, p_tipoElemento, v_enumerador, v_campos, v_estado, v_current, v_comando, v_dataReader, p_config);

			v_enumerador.Insertar(new Metodo("GetEnumerator", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, typeof(System.Collections.IEnumerator), DefinicionParametroMetodo.ParametrosVacios, this_ =>
			Sentencia.Throw(Expresion.Instancia(typeof(NotSupportedException)))
			.Luego(Sentencia.Return())
			));

			// Returns a new enumerator built from the stored parameter values rather than this, so
			// two loops over the same result never share a command or reader.
			v_enumerador.Insertar(new Metodo("GetEnumerator", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, v_tipoEnumerador, DefinicionParametroMetodo.ParametrosVacios, this_ =>
			 Sentencia.Return(Expresion.Instancia(v_constructor, v_campos.Select(p_campo => Expresion.Campo(this_, p_campo)).ToArray()))
			).Sobrecarga(v_tipoEnumerable.GetMethod("GetEnumerator")));

			// Disposes the reader before the command that produced it, nulling each field so a
			// repeated Dispose skips them. The closing '<<< name()' trace line is written on every
			// call. Disposing before any MoveNext only writes that line, because both fields are
			// still null.
			v_enumerador.Insertar(new Metodo("Dispose", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, typeof(void), DefinicionParametroMetodo.ParametrosVacios, this_ =>
			 Sentencia.Si(Expresion.No(Expresion.Igual(Expresion.Campo(this_, v_dataReader), Expresion.Nulo))
			  , Sentencia.Llamada(Expresion.Campo(this_, v_dataReader), nameof(IDisposable.Dispose), typeof(IDisposable))
			  .Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_dataReader), Expresion.Nulo)))
			 .Luego(Sentencia.Si(Expresion.No(Expresion.Igual(Expresion.Campo(this_, v_comando), Expresion.Nulo))
			  , Sentencia.Llamada(Expresion.Campo(this_, v_comando), nameof(IDisposable.Dispose), typeof(IDisposable))
			  .Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_comando), Expresion.Nulo))))
			 .Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($"<<< {p_nombreFuncion}()")))
			 .Luego(Sentencia.Return())
			));
		}

		/// <summary>
		/// Emits MoveNext for the stored-procedure enumerator; the trace text is assembled here at
		/// generation time. Out parameters print by name and the rest through the descriptor's
		/// FormatoLiteral with '{i}' substituted; string.Format later fills in the field values
		/// under the invariant culture. The Any() split exists because Aggregate needs at least one
		/// element. With Traza off, a '&gt;&gt;&gt; Sin trazas' line replaces the header and the
		/// per-row lines.
		/// </summary>
		private static void CrearMetodo__IEnumerator_MoveNext(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, string p_nombreFuncion, Type p_tipoResultado, System.Reflection.ParameterInfo[] p_parametros, Type p_tipoElemento, Tipo p_enumerador, Campo[] p_campos, Campo p_estado, Campo p_current, Campo p_comando, Campo p_dataReader, Funcion.Config p_config)
		{
			// Command and reader are built in locals and then copied into the fields, which is how
			// later MoveNext calls and Dispose reach them.
			var v_comando = new Variable(typeof(IDbCommand));
			// The transaction's Connection both creates the command and is assigned to it, and the
			// transaction is also set on the command.
			var v_transaccion = new Variable(typeof(IDbTransaction));
			// Each DB parameter is created, added through the non-generic IList.Add, initialized
			// by its descriptor and then given its Value, in that order.
			var v_coleccionParametros = new Variable(typeof(IDataParameterCollection));
			var v_crono = new Variable(typeof(Stopwatch));
			// SelectMany over the result's generic arguments yields the same property list
			// CrearTipoElemento uses for its constructor. With Traza on, this list also prints a
			// tab-separated header of property names, a dashed underline of matching lengths, and
			// one line per row.
			var v_propiedades = p_tipoResultado.GetGenericArguments().SelectMany(p_interfazElemento => p_interfazElemento.GetProperties()).ToArray();
			var v_dataReader = new Variable(typeof(IDataReader));
			// Skip(1) on both arrays drops the transaction parameter and its field while keeping
			// each parameter paired with its field by position. Descriptors are resolved here, at
			// generation time.
			var v_parametros = p_parametros.Skip(1).Zip(p_campos.Skip(1), (p_parametro, p_campo) => new { Parametro = p_parametro, Campo = p_campo, ParametroBd = new Variable(typeof(IDataParameter)), Descriptor = ObtenerDescriptor(p_tipos, p_parametro.ParameterType) }).ToArray();
			// Posicion is the column index read for each property. For properties Id and Nombre,
			// Id comes from column 0 and Nombre from column 1, whatever the columns are named.
			var v_propiedades_ = v_propiedades.Select((p_propiedad, p_indice) => new { Descriptor = ObtenerDescriptor(p_tipos, p_propiedad.PropertyType), Posicion = p_indice }).ToArray();
			// Holds Read's result. On false MoveNext returns false without touching current_, so
			// Current keeps the last row.
			var v_resultado = new Variable(typeof(bool));

			// On the first call (estado_ 0) the code takes the transaction from field 0 and
			// creates a stored-procedure command named after the function on its connection. It
			// adds one parameter per remaining field with a descriptor-converted value, traces the
			// call, and runs ExecuteReader, rewrapping any failure as DalrazoException with the
			// message and function name. Command and reader then go into fields and estado_
			// becomes 1. Each call reads one row, with Read failures rewrapped the same way. When
			// no row remains it returns false; otherwise it builds current_ from the row's columns
			// and returns true.
			p_enumerador.Insertar(new Metodo("MoveNext", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, typeof(bool), DefinicionParametroMetodo.ParametrosVacios, this_ =>
			Sentencia.Si(Expresion.Igual(Expresion.Campo(this_, p_estado), Expresion.Entero(0))
			// Primera llamada: crear y ejecutar el comando
			, Sentencia.Asignacion(v_transaccion, Expresion.Campo(this_, p_campos[0]))
			.Luego(Sentencia.Asignacion(v_comando, Expresion.Llamada(Expresion.Propiedad(v_transaccion, nameof(IDbTransaction.Connection), typeof(IDbTransaction)), nameof(IDbConnection.CreateCommand), typeof(IDbConnection))))
			.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.Connection), typeof(IDbCommand)), Expresion.Propiedad(v_transaccion, nameof(IDbTransaction.Connection), typeof(IDbTransaction))))
			.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.Transaction), typeof(IDbCommand)), v_transaccion))
			.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.CommandType), typeof(IDbCommand)), Expresion.Entero((int)CommandType.StoredProcedure)))
			.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.CommandText), typeof(IDbCommand)), Expresion.Texto(p_nombreFuncion)))
			.Luego(Sentencia.Asignacion(v_coleccionParametros, Expresion.Propiedad(v_comando, nameof(IDbCommand.Parameters), typeof(IDbCommand))))
			.Luego(v_parametros.Select(p_parametro => Sentencia.Asignacion(p_parametro.ParametroBd, Expresion.Llamada(v_comando, nameof(IDbCommand.CreateParameter), typeof(IDbCommand)))
				.Luego(Sentencia.Llamada(v_coleccionParametros, nameof(IList.Add), typeof(IList), p_parametro.ParametroBd))
				.Luego(p_parametro.Descriptor.InicializacionParametroBd(p_parametro.ParametroBd, p_parametro.Parametro))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, nameof(IDataParameter.Value), typeof(IDataParameter)), p_parametro.Descriptor.ComoValorBd(Expresion.Campo(this_, p_parametro.Campo))))))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, p_comando), v_comando))
			.LuegoSi(p_parametros.Skip(1).Any()
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Propiedad("InvariantCulture", typeof(System.Globalization.CultureInfo)), Expresion.Texto($">>> {p_nombreFuncion}({p_parametros.Skip(1).Select((parameterInfo, index) => parameterInfo.IsDefined(typeof(OutAttribute), false) ? parameterInfo.Name : string.Format(ObtenerDescriptor(p_tipos, parameterInfo.ParameterType).FormatoLiteral, "{" + index.ToString() + "}")).Aggregate((a, b) => a + ", " + b)})"), Expresion.Array<object>(p_campos.Skip(1).Select(p_campo => Expresion.ComoReferencia(Expresion.Campo(this_, p_campo))).ToArray()))))
			.LuegoSi(!p_parametros.Skip(1).Any()
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($">>> {p_nombreFuncion}()")))
			.LuegoSi(!p_config.Traza
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto(">>> Sin trazas")))
			.Luego(Sentencia.Try(
				Sentencia.Asignacion(v_dataReader, Expresion.Llamada(v_comando, nameof(IDbCommand.ExecuteReader), typeof(IDbCommand)))
				, new Catch[] {
					Sentencia.Catch<Exception>(p_excepcion => Sentencia.Throw(Expresion.Instancia(typeof(DalrazoException), Expresion.Propiedad(p_excepcion, nameof(Exception.Message), typeof(Exception)), Expresion.Texto(p_nombreFuncion))))
					}
				))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, p_dataReader), v_dataReader))
			.Luego(Sentencia.Asignacion(v_crono, Expresion.Llamada("StartNew", typeof(Stopwatch))))
			.LuegoSi(p_config.Traza
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($"    {v_propiedades.Select((propertyInfo, index) => propertyInfo.Name).Aggregate((a, b) => a + '\t' + b)}")))
			.LuegoSi(p_config.Traza
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($"    {v_propiedades.Select((propertyInfo, index) => new string('-', propertyInfo.Name.Length)).Aggregate((a, b) => a + '\t' + b)}")))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, p_estado), Expresion.Entero(1)))
			// Llamadas siguientes: recuperar el comando y el lector
			, Sentencia.Asignacion(v_comando, Expresion.Campo(this_, p_comando))
			.Luego(Sentencia.Asignacion(v_dataReader, Expresion.Campo(this_, p_dataReader))))
			.Luego(Sentencia.Try(
				Sentencia.Asignacion(v_resultado, Expresion.Llamada(Expresion.Campo(this_, p_dataReader), nameof(IDataReader.Read), typeof(IDataReader)))
				, new Catch[] {
					Sentencia.Catch<Exception>(p_excepcion => Sentencia.Throw(Expresion.Instancia(typeof(DalrazoException), Expresion.Propiedad(p_excepcion, nameof(Exception.Message), typeof(Exception)), Expresion.Texto(p_nombreFuncion))))
					}
				))
			.Luego(Sentencia.Si(Expresion.No(v_resultado), Sentencia.Return(Expresion.Entero(0))))
			.LuegoSi(p_config.Traza
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Propiedad("InvariantCulture", typeof(System.Globalization.CultureInfo)), Expresion.Texto($"    {v_propiedades.Select((propertyInfo, index) => "{" + index.ToString() + "}").Aggregate((a, b) => a + '\t' + b)}"), Expresion.Array<object>(v_propiedades.Select((p_propiedad, p_indice) => Expresion.Llamada(v_dataReader, "get_Item", typeof(IDataRecord), Expresion.Entero(p_indice))).ToArray()))))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, p_current), Expresion.Instancia(p_tipoElemento, v_propiedades_.Select(p_propiedad => Expresion.ComoValorNet(Expresion.Llamada(v_dataReader, "get_Item", typeof(IDataRecord), Expresion.Entero(p_propiedad.Posicion)), p_propiedad.Descriptor)).ToArray())))
			.Luego(Sentencia.Return(Expresion.Entero(1)))
			));
		}

		/// <summary>
		/// Emits the sealed element class for the result's generic argument. It gets one private
		/// field per property (name prefixed with '_'), a constructor taking the property values in
		/// GetProperties order, and getters returning the fields. Nothing in the class writes the
		/// fields after construction.
		/// </summary>
		private static void CrearTipoElemento(Modulo p_modulo, Type p_tipoDelegado, Type p_tipoResultado, Funcion.Config p_config, Action<Type> p_callback)
		{
			// The generic arguments are passed to DefinirTipo in the same position as the
			// enumerator's interface list.
			var v_tipos = p_tipoResultado.GetGenericArguments();
			var v_tipo = p_modulo.DefinirTipo(p_tipoDelegado.Name + "_Item", TypeAttributes.Sealed, typeof(object), v_tipos, p_callback);
			// IEnumerable<T> has one generic argument, so this list holds T's properties.
			// GetProperties on an interface type does not include properties inherited from its
			// base interfaces.
			var v_propiedades = v_tipos.SelectMany(p_tipoElemento => p_tipoElemento.GetProperties()).ToArray();
			// Field types equal the property types, so the getters return them without conversion.
			var v_campos = v_propiedades.Select(p_propiedad => v_tipo.DefinirCampo("_" + p_propiedad.Name, p_propiedad.PropertyType, System.Reflection.FieldAttributes.Private)).ToArray();

			// Argument p_indice + 1 fills field p_indice, skipping this at argument 0. With
			// properties Id and Nombre the constructor is (Id, Nombre) and stores them in _Id and
			// _Nombre.
			v_tipo.Insertar(new Constructor(System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.SpecialName | System.Reflection.MethodAttributes.RTSpecialName, System.Reflection.CallingConventions.HasThis, v_tipo.builder, v_propiedades.Select(p_propiedad => p_propiedad.PropertyType).ToArray(), this_ =>
			  Sentencia.Nop()
			  .Luego(v_campos.Select((p_campo, p_indice) => new { Parametro = Expresion.Parametro(p_indice + 1, p_campo.Nombre, p_campo.Tipo, Direccion.Entrada), Campo = Expresion.Campo(this_, p_campo) })
			  .Select(p_par => Sentencia.Asignacion(p_par.Campo, p_par.Parametro)))
			  .Luego(Sentencia.Return())
			));

			// Each getter is public, virtual, final and newslot and is named get_ plus the
			// property name. That lets the runtime match it to T's getter by name and signature.
			// No setters are emitted.
			v_tipo.Insertar(v_propiedades.Zip(v_campos, (p_info, p_campo) => new { Nombre = p_info.Name, Campo = p_campo }).Select(p_par => new Propiedad(p_par.Nombre, System.Reflection.PropertyAttributes.None, new Metodo("get_" + p_par.Nombre, System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.SpecialName | System.Reflection.MethodAttributes.NewSlot, p_par.Campo.Tipo, DefinicionParametroMetodo.ParametrosVacios, this_ => Sentencia.Return(Expresion.Campo(this_, p_par.Campo))))));
		}

		/// <summary>
		/// SQL counterpart of CrearMetodoEnumerable. It requires at least the transaction and
		/// SQL-text parameters, names its traces after the delegate type plus _Sql, and builds the
		/// same element type and nested enumerator callbacks.
		/// </summary>
		private static MetodoDinamico CrearMetodoEnumerableSql(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, Delegate p_sql, Type p_tipoDelegado, System.Reflection.MethodInfo p_especificacionMetodo, Type p_tipoResultado, System.Reflection.ParameterInfo[] p_parametros, Funcion.Config p_config)
		{
			// Checked before anything is emitted, so a delegate with fewer than two parameters
			// fails with InvalidOperationException and no assembly is created.
			if(p_parametros.Length < 2)
				throw new InvalidOperationException($"No puede crearse función si no tiene al menos los parámetros transacción y sql de tipo {nameof(IDbTransaction)} y string respectivamente");
			// Example: a delegate type Consulta traces as Consulta_Sql. This name is used only for
			// trace text; the command text comes from the SQL argument.
			var v_nombreFuncion = $"{p_tipoDelegado.Name}_Sql";
			var v_ensamblado = new Ensamblado(p_tipoDelegado.Name + "_Ensamblado", AssemblyBuilderAccess.RunAndCollect);
			var v_modulo = v_ensamblado.DefinirModulo(p_tipoDelegado.Name + "_Modulo");
			MetodoDinamico v_metodoDinamico = null;

			// Same nesting as the stored-procedure path: element type first, then the enumerator,
			// then the delegate body.
			CrearTipoElemento(v_modulo, p_tipoDelegado, p_tipoResultado, p_config, p_tipoElemento =>
			CrearTipoEnumeradorSql(p_tipos, v_modulo, v_nombreFuncion, p_sql, p_tipoDelegado, p_parametros, p_tipoResultado, p_tipoElemento, p_tipoEnumerador =>
			{
				var v_transaccion = new ParametroTransaccion();
				// The transaction placeholder replaces the first delegate parameter. The rest,
				// including the SQL text, pass to the enumerator constructor in order.
				var v_parametros = Enumerable.Empty<IParametro>().DefaultIfEmpty(v_transaccion).Concat(p_especificacionMetodo.GetParameters().Skip(1).Select(p_info => Expresion.Parametro(p_info)).Cast<IParametro>()).ToArray();
				v_metodoDinamico = new MetodoDinamico(p_especificacionMetodo, p_this => Sentencia.Return(Expresion.Instancia(p_tipoEnumerador, v_parametros)));
			}));

			v_ensamblado.Generar();

			return v_metodoDinamico;
		}

		/// <summary>
		/// Same enumerator layout as CrearTipoEnumerador, with a fresh-instance GetEnumerator and a
		/// Dispose that releases the reader and then the command. Field 1 holds the SQL text, which
		/// MoveNextSql uses as the command text. No Funcion.Config is taken, so the Traza switch
		/// does not reach this enumerator.
		/// </summary>
		private static void CrearTipoEnumeradorSql(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, Modulo p_modulo, string p_nombreFuncion, Delegate p_sql, Type p_tipoDelegado, System.Reflection.ParameterInfo[] p_parametros, Type p_tipoResultado, Type p_tipoElemento, Action<Type> p_callback)
		{
			var v_tipoEnumerador = typeof(System.Collections.Generic.IEnumerator<>).MakeGenericType(p_tipoResultado.GetGenericArguments());
			var v_tipoEnumerable = typeof(System.Collections.Generic.IEnumerable<>).MakeGenericType(p_tipoResultado.GetGenericArguments());
			var v_interfaces = new Type[] {
				v_tipoEnumerador,
				typeof(System.Collections.IEnumerator),
				v_tipoEnumerable,
				typeof(System.Collections.IEnumerable),
				typeof(System.IDisposable)
			};
			var v_enumerador = p_modulo.DefinirTipo(p_tipoDelegado.Name + "_Enumerador", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass, typeof(object), v_interfaces, p_callback);

			// Fields follow delegate order: index 0 is the transaction, index 1 the SQL text, then
			// the values to bind.
			var v_campos = p_parametros.Select(p_parametro => v_enumerador.DefinirCampo(p_parametro.Name + "_", p_parametro.ParameterType, System.Reflection.FieldAttributes.Private)).ToArray();
			// Is 0 until MoveNext opens the reader and 1 afterwards.
			var v_estado = v_enumerador.DefinirCampo("estado_", typeof(int), System.Reflection.FieldAttributes.Private);
			var v_tipoItem = p_tipoResultado.GetGenericArguments()[0];
			var v_current = v_enumerador.DefinirCampo("current_", v_tipoItem, System.Reflection.FieldAttributes.Private);
			var v_comando = v_enumerador.DefinirCampo("command_", typeof(IDbCommand), System.Reflection.FieldAttributes.Private);
			var v_dataReader = v_enumerador.DefinirCampo("dataReader_", typeof(IDataReader), System.Reflection.FieldAttributes.Private);
			// Position + 1 skips this. Every runtime field starts empty, so estado_ 0 marks a pass
			// that has not yet opened its reader.
			var v_constructor = new Constructor(System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig, System.Reflection.CallingConventions.Standard, v_enumerador.builder, p_parametros.Select(p_parametro => p_parametro.ParameterType).ToArray(), this_ =>
			Sentencia.Nop()
			.Luego(p_parametros.Zip(v_campos, (p_parametro, p_campo) => Sentencia.Asignacion(Expresion.Campo(this_, p_campo), Expresion.Parametro(p_parametro, p_parametro.Position + 1))))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_estado), Expresion.Entero(0)))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_current), Expresion.Nulo))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_comando), Expresion.Nulo))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_dataReader), Expresion.Nulo))
			.Luego(Sentencia.Return())
			);
			v_enumerador.Insertar(v_constructor);

			// Private explicit implementation of IEnumerator.Current over the same current_ field
			// as the typed getter.
			v_enumerador.Insertar(new Propiedad("Current", System.Reflection.PropertyAttributes.None, new Metodo("get_Current", System.Reflection.MethodAttributes.Private | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.NewSlot | System.Reflection.MethodAttributes.SpecialName, typeof(object), DefinicionParametroMetodo.ParametrosVacios, this_ => Sentencia.Return(Expresion.Campo(this_, v_current))).Sobrecarga(typeof(System.Collections.IEnumerator).GetProperty("Current").GetGetMethod())));

			// Rewinding is not supported; a new pass comes from GetEnumerator.
			v_enumerador.Insertar(new Metodo("Reset", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, typeof(void), DefinicionParametroMetodo.ParametrosVacios, this_ => Sentencia.Throw(Expresion.Instancia(typeof(NotSupportedException))).Luego(Sentencia.Return())));

			v_enumerador.Insertar(new Propiedad("Current", System.Reflection.PropertyAttributes.None, new Metodo("get_Current", System.Reflection.MethodAttributes.Private | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.NewSlot | System.Reflection.MethodAttributes.SpecialName, v_tipoItem, DefinicionParametroMetodo.ParametrosVacios, this_ => Sentencia.Return(Expresion.Campo(this_, v_current))).Sobrecarga(v_tipoEnumerador.GetProperty("Current").GetGetMethod())));

			// MoveNextSql needs the fields defined above, and it needs the SQL delegate to name
			// the parameters.
			CrearMetodo__IEnumerator_MoveNextSql(p_tipos, p_nombreFuncion, p_tipoResultado, p_parametros, p_sql, p_tipoElemento, v_enumerador, v_campos, v_estado, v_current, v_comando, v_dataReader);

			v_enumerador.Insertar(new Metodo("GetEnumerator", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, typeof(System.Collections.IEnumerator), DefinicionParametroMetodo.ParametrosVacios, this_ =>
			Sentencia.Throw(Expresion.Instancia(typeof(NotSupportedException)))
			.Luego(Sentencia.Return())
			));

			// Builds a new instance from the stored fields, so each enumeration runs the SQL again
			// on its own reader.
			v_enumerador.Insertar(new Metodo("GetEnumerator", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, v_tipoEnumerador, DefinicionParametroMetodo.ParametrosVacios, this_ =>
			 Sentencia.Return(Expresion.Instancia(v_constructor, v_campos.Select(p_campo => Expresion.Campo(this_, p_campo)).ToArray()))
			).Sobrecarga(v_tipoEnumerable.GetMethod("GetEnumerator")));

			// Same release order as the stored-procedure enumerator: reader first, then command,
			// each nulled so a second Dispose skips it.
			v_enumerador.Insertar(new Metodo("Dispose", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, typeof(void), DefinicionParametroMetodo.ParametrosVacios, this_ =>
			 Sentencia.Si(Expresion.No(Expresion.Igual(Expresion.Campo(this_, v_dataReader), Expresion.Nulo))
			  , Sentencia.Llamada(Expresion.Campo(this_, v_dataReader), nameof(IDisposable.Dispose), typeof(IDisposable))
			  .Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_dataReader), Expresion.Nulo)))
			 .Luego(Sentencia.Si(Expresion.No(Expresion.Igual(Expresion.Campo(this_, v_comando), Expresion.Nulo))
			  , Sentencia.Llamada(Expresion.Campo(this_, v_comando), nameof(IDisposable.Dispose), typeof(IDisposable))
			  .Luego(Sentencia.Asignacion(Expresion.Campo(this_, v_comando), Expresion.Nulo))))
			 .Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($"<<< {p_nombreFuncion}()")))
			 .Luego(Sentencia.Return())
			));
		}

		/// <summary>
		/// Emits MoveNext for SQL text. Unlike the stored-procedure version it has no Traza switch:
		/// the call, the column header, the underline and every row are always traced. Exceptions
		/// from ExecuteReader and Read propagate without being rewrapped.
		/// </summary>
		private static void CrearMetodo__IEnumerator_MoveNextSql(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, string p_nombreFuncion, Type p_tipoResultado, System.Reflection.ParameterInfo[] p_parametros, Delegate p_sql, Type p_tipoElemento, Tipo p_enumerador, Campo[] p_campos, Campo p_estado, Campo p_current, Campo p_comando, Campo p_dataReader)
		{
			var v_comando = new Variable(typeof(IDbCommand));
			var v_transaccion = new Variable(typeof(IDbTransaction));
			// Receives field 1, the SQL text, which becomes CommandText under CommandType.Text.
			var v_sql = new Variable(typeof(string));
			var v_coleccionParametros = new Variable(typeof(IDataParameterCollection));
			var v_crono = new Variable(typeof(Stopwatch));
			var v_propiedades = p_tipoResultado.GetGenericArguments().SelectMany(p_interfazElemento => p_interfazElemento.GetProperties()).ToArray();
			var v_dataReader = new Variable(typeof(IDataReader));
			// Only the parameter names of p_sql's method are used here.
			var v_parametrosSql = p_sql.Method.GetParameters();
			// Pairs the delegate parameters from the second one on, starting with the SQL text
			// itself, and their fields with p_sql's parameters by position. Each DB parameter
			// takes its name from the matching p_sql parameter. Zip stops at the shorter list.
			// Example: a delegate (t, sql, a) with p_sql (x, y) binds sql under the name x and a
			// under the name y.
			var v_parametros = p_parametros.Skip(1).Zip(p_campos.Skip(1), (p_parametro, p_campo) => new { Parametro = p_parametro, Campo = p_campo, ParametroBd = new Variable(typeof(IDataParameter)), Descriptor = ObtenerDescriptor(p_tipos, p_parametro.ParameterType) }).Zip(v_parametrosSql, (p, p_parametroSql) => new { Parametro = p.Parametro, Nombre = p_parametroSql.Name, Campo = p.Campo, ParametroBd = p.ParametroBd, Descriptor = p.Descriptor }).ToArray();
			// Holds Read's result. On false MoveNext returns false before tracing or building an
			// element.
			var v_resultado = new Variable(typeof(bool));

			// On the first call the code takes the transaction and SQL text from fields 0 and 1
			// and creates a Text command on the transaction's connection. It creates, adds, names,
			// initializes and fills each DB parameter. Only once all parameters are present does
			// it pass the command to
			// OleDbCommandExtensions.ConvertNamedParametersToPositionalParameters. It then stores
			// the command, traces the call, opens the reader and sets estado_ to 1. Later calls
			// reload command and reader from the fields. Each call reads one row: it returns false
			// at the end, otherwise it traces the row and sets current_.
			p_enumerador.Insertar(new Metodo("MoveNext", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.Final | System.Reflection.MethodAttributes.NewSlot, typeof(bool), DefinicionParametroMetodo.ParametrosVacios, this_ =>
			Sentencia.Si(Expresion.Igual(Expresion.Campo(this_, p_estado), Expresion.Entero(0))
			// Primera llamada: crear y ejecutar el comando
			, Sentencia.Asignacion(v_transaccion, Expresion.Campo(this_, p_campos[0]))
			.Luego(Sentencia.Asignacion(v_sql, Expresion.Campo(this_, p_campos[1])))
			.Luego(Sentencia.Asignacion(v_comando, Expresion.Llamada(Expresion.Propiedad(v_transaccion, nameof(IDbTransaction.Connection), typeof(IDbTransaction)), nameof(IDbConnection.CreateCommand), typeof(IDbConnection))))
			.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.Connection), typeof(IDbCommand)), Expresion.Propiedad(v_transaccion, nameof(IDbTransaction.Connection), typeof(IDbTransaction))))
			.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.Transaction), typeof(IDbCommand)), v_transaccion))
			.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.CommandType), typeof(IDbCommand)), Expresion.Entero((int)CommandType.Text)))
			.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.CommandText), typeof(IDbCommand)), v_sql))
			.Luego(Sentencia.Asignacion(v_coleccionParametros, Expresion.Propiedad(v_comando, nameof(IDbCommand.Parameters), typeof(IDbCommand))))
			.Luego(v_parametros.Select(p_parametro => Sentencia.Asignacion(p_parametro.ParametroBd, Expresion.Llamada(v_comando, nameof(IDbCommand.CreateParameter), typeof(IDbCommand)))
				.Luego(Sentencia.Llamada(v_coleccionParametros, nameof(IList.Add), typeof(IList), p_parametro.ParametroBd))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, nameof(IDataParameter.ParameterName), typeof(IDataParameter)), Expresion.Texto(p_parametro.Nombre)))
				.Luego(p_parametro.Descriptor.InicializacionParametroBd(p_parametro.ParametroBd, p_parametro.Parametro))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, nameof(IDataParameter.Value), typeof(IDataParameter)), p_parametro.Descriptor.ComoValorBd(Expresion.Campo(this_, p_parametro.Campo))))))
			.Luego(Sentencia.Llamada("ConvertNamedParametersToPositionalParameters", typeof(OleDbCommandExtensions), v_comando))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, p_comando), v_comando))
			.LuegoSi(p_parametros.Skip(1).Any()
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Propiedad("InvariantCulture", typeof(System.Globalization.CultureInfo)), Expresion.Texto($">>> {p_nombreFuncion}({p_parametros.Skip(1).Select((parameterInfo, index) => parameterInfo.IsDefined(typeof(OutAttribute), false) ? parameterInfo.Name : string.Format(ObtenerDescriptor(p_tipos, parameterInfo.ParameterType).FormatoLiteral, "{" + index.ToString() + "}")).Aggregate((a, b) => a + ", " + b)})"), Expresion.Array<object>(p_campos.Skip(1).Select(p_campo => Expresion.ComoReferencia(Expresion.Campo(this_, p_campo))).ToArray()))))
			.LuegoSi(!p_parametros.Skip(1).Any()
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($">>> {p_nombreFuncion}()")))
			.Luego(Sentencia.Asignacion(v_dataReader, Expresion.Llamada(v_comando, nameof(IDbCommand.ExecuteReader), typeof(IDbCommand))))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, p_dataReader), v_dataReader))
			.Luego(Sentencia.Asignacion(v_crono, Expresion.Llamada("StartNew", typeof(Stopwatch))))
			.Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($"    {v_propiedades.Select((propertyInfo, index) => propertyInfo.Name).Aggregate((a, b) => a + '\t' + b)}")))
			.Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($"    {v_propiedades.Select((propertyInfo, index) => new string('-', propertyInfo.Name.Length)).Aggregate((a, b) => a + '\t' + b)}")))
			.Luego(Sentencia.Asignacion(Expresion.Campo(this_, p_estado), Expresion.Entero(1)))
			// Llamadas siguientes: recuperar el comando y el lector
			, Sentencia.Asignacion(v_comando, Expresion.Campo(this_, p_comando))
			.Luego(Sentencia.Asignacion(v_dataReader, Expresion.Campo(this_, p_dataReader))))
			.Luego(Sentencia.Asignacion(v_resultado, Expresion.Llamada(Expresion.Campo(this_, p_dataReader), nameof(IDataReader.Read), typeof(IDataReader))))
			.Luego(Sentencia.Si(Expresion.No(v_resultado), Sentencia.Return(Expresion.Entero(0))))
			.Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Propiedad("InvariantCulture", typeof(System.Globalization.CultureInfo)), Expresion.Texto($"    {v_propiedades.Select((propertyInfo, index) => "{" + index.ToString() + "}").Aggregate((a, b) => a + '\t' + b)}"), Expresion.Array<object>(v_propiedades.Select((p_propiedad, p_indice) => Expresion.Llamada(v_dataReader, "get_Item", typeof(IDataRecord), Expresion.Entero(p_indice))).ToArray()))))
			.LuegoSi(p_tipoResultado != typeof(System.Collections.Generic.IEnumerable<Funcion.IProxyDataRecord>)
				, () =>
				{
					// Computed inside this branch, so descriptors for the element's properties are
					// looked up only for results other than IEnumerable<Funcion.IProxyDataRecord>.
					// For that proxy type the element is instead given the live reader.
					var v_propiedades_ = v_propiedades.Select((p_propiedad, p_indice) => new { Descriptor = ObtenerDescriptor(p_tipos, p_propiedad.PropertyType), Posicion = p_indice }).ToArray();

					// Each column is fetched by position through IDataRecord's indexer (get_Item)
					// and converted by the property's descriptor before the element is
					// constructed.
					return Sentencia.Asignacion(Expresion.Campo(this_, p_current), Expresion.Instancia(p_tipoElemento, v_propiedades_.Select(p_propiedad => Expresion.ComoValorNet(Expresion.Llamada(v_dataReader, "get_Item", typeof(IDataRecord), Expresion.Entero(p_propiedad.Posicion)), p_propiedad.Descriptor)).ToArray()));
				})
			.LuegoSi(p_tipoResultado == typeof(System.Collections.Generic.IEnumerable<Funcion.IProxyDataRecord>)
				, () => Sentencia.Asignacion(Expresion.Campo(this_, p_current), Expresion.Instancia(p_tipoElemento, v_dataReader)))
			.Luego(Sentencia.Return(Expresion.Entero(1)))
			));
		}

		/// <summary>
		/// Emits a method that runs the procedure with ExecuteNonQuery. A non-void return type
		/// becomes a ReturnValue parameter, and ref and out parameters are copied back from their
		/// DB parameters after execution. Everything the emitted body uses is prepared here: per
		/// delegate parameter after the transaction, an expression, a DB parameter variable and a
		/// descriptor.
		/// </summary>
		private static MetodoDinamico CrearMetodoNonQuery(System.Collections.Generic.IDictionary<System.Type, IDescriptorTipo> p_tipos, string p_nombreFuncion, System.Reflection.MethodInfo p_metodo, System.Reflection.ParameterInfo[] p_parametros, Funcion.Config p_config)
		{
			var v_tipoResultado = p_metodo.ReturnType;
			// Placeholder for the delegate's first argument; the command's connection and
			// transaction both come from it.
			var v_transaccion = new ParametroTransaccion();
			// The call trace shows out parameters by name only and passes null for them, while the
			// index still counts them. Example for (t, int a, out int b, ref string c): the format
			// is >>> Proc({0}, b, c:=…{2}…), with the value array [a, null, c].
			var v_parametros = p_parametros.Skip(1).Select(p_parametro => new { Parametro = Expresion.Parametro(p_parametro), ParametroBd = new Variable(typeof(IDataParameter)), Descriptor = ObtenerDescriptor(p_tipos, p_parametro.ParameterType) }).ToArray();
			// ref and out parameters each get their value written back after execution and a trace
			// line of their own.
			var v_parametrosDeSalida = v_parametros.Where(p_parametro => p_parametro.Parametro.DeSalida || p_parametro.Parametro.DeEntradaSalida).ToArray();
			Variable v_resultado = null;
			IDescriptorTipo v_descriptorResultado = null;
			Variable v_parametroResultado = null;

			// Return-value variables exist only for non-void delegates. The return-parameter steps
			// below are guarded by the same check, and the final Return receives null for void
			// delegates.
			if(!p_metodo.ReturnType.Equals(typeof(void)))
			{
				// The return type's descriptor is looked up at generation time, so an unmapped
				// return type fails here.
				v_descriptorResultado = ObtenerDescriptor(p_tipos, p_metodo.ReturnType);
				v_resultado = new Variable(p_metodo.ReturnType);
				// This parameter is added to the collection before the named parameters, so it is
				// always the first entry.
				v_parametroResultado = new Variable(typeof(IDataParameter));
			}

			var v_comando = new Variable(typeof(IDbCommand));
			var v_coleccionParametros = new Variable(typeof(IDataParameterCollection));
			// Started before the command is created and stopped after it is disposed, so the
			// traced elapsed time covers setup, execution and cleanup but not the opening trace
			// line.
			var v_crono = new Variable(typeof(Stopwatch));

			// The emitted body traces the call and creates the command on the transaction's
			// connection. Inside a try it configures a stored procedure and adds the return-value
			// parameter first, if any, then each named parameter with its direction and, for
			// inputs, its value. ExecuteNonQuery failures are traced with type, message and stack
			// plus a '!!!' line, then rethrown. Any failure inside the try disposes the command
			// before rethrowing. On success outputs and result are converted back, the command is
			// disposed, and a closing line shows outputs, result and elapsed time.
			return new MetodoDinamico(
				p_metodo
				, p_this =>
				Sentencia.Nop()
				.LuegoSi(v_parametros.Any()
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Propiedad("InvariantCulture", typeof(System.Globalization.CultureInfo)), Expresion.Texto($">>> {p_nombreFuncion}({v_parametros.Select((p_parametro, p_indice) => p_parametro.Parametro.DeSalida || p_parametro.Parametro.DeEntradaSalida ? p_parametro.Parametro.Nombre + (p_parametro.Parametro.DeEntradaSalida ? ":=" + string.Format(p_parametro.Descriptor.FormatoLiteral, "{" + p_indice.ToString() + "}") : "") : string.Format(p_parametro.Descriptor.FormatoLiteral, "{" + p_indice.ToString() + "}")).Aggregate((a, b) => a + ", " + b)})"), Expresion.Array<object>(v_parametros.Select(p_parametro => p_parametro.Parametro.DeEntrada || p_parametro.Parametro.DeEntradaSalida ? p_parametro.Descriptor.ComoValorBd(p_parametro.Parametro) : Expresion.Nulo).ToArray()))))
				.LuegoSi(!v_parametros.Any()
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($">>> {p_nombreFuncion}()")))
				.Luego(Sentencia.Asignacion(v_crono, Expresion.Llamada("StartNew", typeof(Stopwatch))))
				.Luego(Sentencia.Asignacion(v_comando, Expresion.Llamada(Expresion.Propiedad(v_transaccion, nameof(IDbTransaction.Connection), typeof(IDbTransaction)), nameof(IDbConnection.CreateCommand), typeof(IDbConnection))))
				.Luego(Sentencia.Try(
				// Inicializar el comando
				Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.Connection), typeof(IDbCommand)), Expresion.Propiedad(v_transaccion, nameof(IDbTransaction.Connection), typeof(IDbTransaction)))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.Transaction), typeof(IDbCommand)), v_transaccion))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.CommandType), typeof(IDbCommand)), Expresion.Entero((int)CommandType.StoredProcedure)))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_comando, nameof(IDbCommand.CommandText), typeof(IDbCommand)), Expresion.Texto(p_nombreFuncion)))
				.Luego(Sentencia.Asignacion(v_coleccionParametros, Expresion.Propiedad(v_comando, nameof(IDbCommand.Parameters), typeof(IDbCommand))))
				// Añadir parámetro resultado
				.LuegoSi(!p_metodo.ReturnType.Equals(typeof(void))
				, () => Sentencia.Asignacion(v_parametroResultado, Expresion.Llamada(v_comando, nameof(IDbCommand.CreateParameter), typeof(IDbCommand)))
				.Luego(Sentencia.Llamada(v_coleccionParametros, nameof(IList.Add), typeof(IList), v_parametroResultado))
				.Luego(v_descriptorResultado.InicializacionParametroBd(v_parametroResultado, p_metodo.ReturnParameter))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(v_parametroResultado, nameof(IDataParameter.Direction), typeof(IDataParameter)), Expresion.Entero((int) ParameterDirection.ReturnValue))))
				// Añadir los parámetros
				.Luego(v_parametros.Select(p_parametro =>
				Sentencia.Asignacion(p_parametro.ParametroBd, Expresion.Llamada(v_comando, nameof(IDbCommand.CreateParameter), typeof(IDbCommand)))
				.Luego(Sentencia.Llamada(v_coleccionParametros, nameof(IList.Add), typeof(IList), p_parametro.ParametroBd))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, nameof(IDataParameter.ParameterName), typeof(IDataParameter)), Expresion.Texto(p_parametro.Parametro.Nombre)))
				.Luego(p_parametro.Descriptor.InicializacionParametroBd(p_parametro.ParametroBd, p_parametro.Parametro))
				.Luego(Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, nameof(IDataParameter.Direction), typeof(IDataParameter)), Expresion.Entero((int) ObtenerDireccionParametroBd(p_parametro.Parametro))))
				.LuegoSi(p_parametro.Parametro.DeEntrada || p_parametro.Parametro.DeEntradaSalida
				, () => Sentencia.Asignacion(Expresion.Propiedad(p_parametro.ParametroBd, nameof(IDataParameter.Value), typeof(IDataParameter)), p_parametro.Descriptor.ComoValorBd(p_parametro.Parametro)))
				))
				// Ejecutar el comando
				.Luego(Sentencia.Try(Sentencia.Llamada(v_comando, nameof(IDbCommand.ExecuteNonQuery), typeof(IDbCommand))
				, new Catch[] {
				  Sentencia.Catch<Exception>(p_excepcion =>
				  Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Texto($"Error {{0}} al ejecutar {p_nombreFuncion}:\n{{1}}\n{{2}}"), Expresion.Llamada(p_excepcion, nameof(Exception.GetType), typeof(object)), Expresion.Propiedad(p_excepcion, nameof(Exception.Message), typeof(Exception)), Expresion.Propiedad(p_excepcion, nameof(Exception.StackTrace), typeof(Exception))))
				  .Luego(Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Texto($"!!! {p_nombreFuncion}()")))
				  .Luego(Sentencia.Rethrow())
				  )
				}))
				// Asignar los parámetros de salida
				.Luego(v_parametrosDeSalida.Select(p_parametro =>
				Sentencia.Asignacion(p_parametro.Parametro, Expresion.ComoValorNet(Expresion.Propiedad(p_parametro.ParametroBd, nameof(IDataParameter.Value), typeof(IDataParameter)), p_parametro.Descriptor))
				))
				// Asignar el parámetro resultado
				.LuegoSi(!p_metodo.ReturnType.Equals(typeof(void))
				, () => Sentencia.Asignacion(v_resultado, Expresion.ComoValorNet(Expresion.Propiedad(v_parametroResultado, nameof(IDataParameter.Value), typeof(IDataParameter)), v_descriptorResultado))
				)
				.Luego(Sentencia.Catch<Exception>(p_excepcion =>
				  Sentencia.Llamada(v_comando, nameof(IDisposable.Dispose), typeof(IDisposable), Array.Empty<IExpresion>())
				  .Luego(Sentencia.Asignacion(v_comando, Expresion.Nulo))
				  .Luego(Sentencia.Rethrow())
				  ))
				))
				// Liberar el comando
				.Luego(Sentencia.Llamada(v_comando, nameof(IDisposable.Dispose), typeof(IDisposable), Array.Empty<IExpresion>()))
				.Luego(Sentencia.Asignacion(v_comando, Expresion.Nulo))
				.Luego(Sentencia.Llamada(v_crono, nameof(Stopwatch.Stop), typeof(Stopwatch)))
				.Luego(v_parametrosDeSalida.Select(p_parametro =>
				Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Propiedad("InvariantCulture", typeof(System.Globalization.CultureInfo)), Expresion.Texto($"    {p_parametro.Parametro.Nombre} = {string.Format(p_parametro.Descriptor.FormatoLiteral, "{0}")}"), Expresion.Array<object>(Expresion.ComoReferencia(Expresion.ComoValorNet(Expresion.Propiedad(p_parametro.ParametroBd, nameof(IDataParameter.Value), typeof(IDataParameter)), p_parametro.Descriptor)))))
				))
				// Mostrar traza con el valor de retorno
				.LuegoSi(!p_metodo.ReturnType.Equals(typeof(void))
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Propiedad("InvariantCulture", typeof(System.Globalization.CultureInfo)), Expresion.Texto($"<<< {p_nombreFuncion}() = {string.Format(v_descriptorResultado.FormatoLiteral, "{0}")}   // Tiempo transcurrido: {{1}}"), Expresion.Array<object>(
				Expresion.ComoReferencia(Expresion.ComoValorNet(Expresion.Propiedad(v_parametroResultado, nameof(IDataParameter.Value), typeof(IDataParameter)), v_descriptorResultado)),
				Expresion.ComoReferencia(Expresion.Propiedad(v_crono, nameof(Stopwatch.Elapsed), typeof(Stopwatch)))))))
				// Mostrar traza de retorno
				.LuegoSi(p_metodo.ReturnType.Equals(typeof(void))
				, () => Sentencia.Llamada("WriteLine", typeof(Trace), Expresion.Llamada("Format", typeof(string), Expresion.Texto($"<<< {p_nombreFuncion}()   // Tiempo transcurrido: {{0}}"), Expresion.ComoReferencia(Expresion.Propiedad(v_crono, nameof(Stopwatch.Elapsed), typeof(Stopwatch)))))
				)
				.Luego(
				Sentencia.Return(v_resultado)
				)
				);
		}

		/// <summary>
		/// Maps the IParametro direction onto ADO.NET's ParameterDirection. Entrada becomes Input,
		/// Salida becomes Output, and any other value, including in-out parameters, becomes
		/// InputOutput.
		/// </summary>
		private static System.Data.ParameterDirection ObtenerDireccionParametroBd(IParametro p_parametro)
		{
			switch(p_parametro.Direccion)
			{
				case Direccion.Entrada:
				return System.Data.ParameterDirection.Input;
				case Direccion.Salida:
				return System.Data.ParameterDirection.Output;
				default:
				return System.Data.ParameterDirection.InputOutput;
			}
		}
	}
}
