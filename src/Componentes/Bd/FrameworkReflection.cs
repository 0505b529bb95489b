/*
 * Wraps System.Reflection.Emit builders in small helper types that generate code at run time.
 * Ensamblado creates a dynamic assembly in the current application domain and keeps the modules
 * defined on it, and its Generar asks each module to generate in turn. Campo defines its field as
 * soon as it is constructed. Constructor only stores its settings, and defines the constructor and
 * emits its IL when Generar is called. The descriptor helpers build ISentencia trees that set a
 * database parameter's DbType, Precision and Scale from a member's attributes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

namespace Dalrazo.Rf.Componentes.Bd
{
    internal class Campo
    {
        public FieldBuilder builder;
        private Tipo tipo;
        private Type tipoCampo;
        private FieldAttributes atributos;

        public string Nombre { get; private set; }

        public Type Tipo
        {
            get { return tipoCampo; }
        }

        /// <summary>
        /// The field is defined on the builder held by p_tipo right away, so it exists in that type
        /// even if nothing else is generated.
        /// </summary>
        public Campo(Tipo p_tipo, string p_nombre, Type p_tipoCampo, FieldAttributes p_atributos)
        {
            builder = p_tipo.builder.DefineField(p_nombre, p_tipoCampo, p_atributos);
            tipo = p_tipo;
            Nombre = p_nombre;
            tipoCampo = p_tipoCampo;
            atributos = p_atributos;
        }
    }

    internal class Constructor
    {
        public ConstructorBuilder builder;
        private MethodAttributes atributos;
        private CallingConventions convencionLlamada;
        private Func<This, ISentencia> cuerpo;

        public Type Resultado { get; set; }
        public Type[] Parametros { get; private set; }

        public Constructor(
            MethodAttributes p_atributos,
            CallingConventions p_convencionLlamada,
            Type p_resultado,
            Type[] p_parametros,
            Func<This, ISentencia> p_cuerpo)
        {
            atributos = p_atributos;
            convencionLlamada = p_convencionLlamada;
            Resultado = p_resultado;
            Parametros = p_parametros;
            cuerpo = p_cuerpo;
        }

        /// <summary>
        /// Defines the constructor on p_tipo with the stored attributes, calling convention and
        /// parameter types. It then gives the cuerpo callback a This expression for that type and
        /// writes the statement it returns into the constructor's IL stream. builder holds the
        /// constructor from the latest call.
        /// </summary>
        public ConstructorBuilder Generar(TypeBuilder p_tipo)
        {
            builder = p_tipo.DefineConstructor(atributos, convencionLlamada, Parametros);
            ILGenerator v_codigo = builder.GetILGenerator();
            This v_this = Expresion.This(p_tipo);
            cuerpo(v_this).Generar(v_codigo);
            return builder;
        }
    }

    internal static class DescriptorTipo
    {
        /// <summary>
        /// Wraps the provider in FachadaICustomAttributeProvider so that the descriptor's
        /// IDecorable-based overload can read attributes such as SizeAttribute; the resulting
        /// statement is returned unchanged.
        /// </summary>
        public static ISentencia InicializacionParametroBd(
            this IDescriptorTipo p_descriptor,
            Variable p_parametroBd,
            ICustomAttributeProvider p_atributos)
        {
            FachadaICustomAttributeProvider v_decorable = new FachadaICustomAttributeProvider(p_atributos);
            ISentencia v_sentencia = p_descriptor.InicializacionParametroBd(p_parametroBd, v_decorable);
            return v_sentencia;
        }
    }

    internal class DescriptorTipoNumerico
    {
        /// <summary>
        /// Builds a statement that assigns the integer value of p_dbType to the parameter's DbType.
        /// With a SizeAttribute whose NumericPrecision is 10 and NumericScale is 2, the result runs
        /// three assignments in order: DbType, then Precision = 10, then Scale = 2. Without the
        /// attribute, only DbType is set.
        /// </summary>
        public static ISentencia InicializacionParametroBd(
            Variable p_parametroBd,
            IDecorable p_decorable,
            DbType p_dbType)
        {
            ISentencia v_sentencia =
                Sentencia.Asignacion(
                    Expresion.Propiedad(p_parametroBd, "DbType", typeof(IDataParameter)),
                    Expresion.Entero((int)p_dbType));
            SizeAttribute v_tamano = p_decorable.ObtenerAtributo<SizeAttribute>();
            if (v_tamano != null)
            {
                // Luego runs the earlier statement first. Precision and Scale go through
                // IDbDataParameter because IDataParameter does not declare them.
                v_sentencia =
                    Sentencia.Luego(
                        Sentencia.Luego(
                            v_sentencia,
                            Sentencia.Asignacion(
                                Expresion.Propiedad(p_parametroBd, "Precision", typeof(IDbDataParameter)),
                                Expresion.Entero(v_tamano.NumericPrecision))),
                        Sentencia.Asignacion(
                            Expresion.Propiedad(p_parametroBd, "Scale", typeof(IDbDataParameter)),
                            Expresion.Entero(v_tamano.NumericScale)));
            }
            return v_sentencia;
        }
    }

    internal static class DescriptorNulable<T>
        where T : struct
    {
        public static IExpresion Convertir(IExpresion p_valorBd, MethodInfo p_metodoConversion)
        {
            return new ValorBdANullable<T>(p_valorBd, p_metodoConversion);
        }

        public static IExpresion ConvertirBd(IDireccionable p_valor)
        {
            return new ValorNullableABd<T>(p_valor);
        }
    }

    internal class Ensamblado
    {
        public AssemblyBuilder builder;
        private string nombre;
        private string nombreFichero;
        private AssemblyBuilderAccess acceso;
        private List<Modulo> modulos;

        public Ensamblado(string p_nombre, AssemblyBuilderAccess p_acceso)
        {
            AppDomain v_dominioActual = Thread.GetDomain();
            AssemblyName v_nombreEnsamblado = new AssemblyName();
            v_nombreEnsamblado.Name = p_nombre;
            v_nombreEnsamblado.Version = new Version(1, 0, 0, 0);
            builder = v_dominioActual.DefineDynamicAssembly(v_nombreEnsamblado, p_acceso);
            nombre = p_nombre;
            acceso = p_acceso;
            modulos = new List<Modulo>();
        }

        public Modulo DefinirModulo(string p_nombre)
        {
            Modulo v_modulo = new Modulo(this, nombreFichero, p_nombre);
            modulos.Add(v_modulo);
            return v_modulo;
        }

        /// <summary>
        /// Modules are generated in the order they were defined, so all of them must be defined
        /// before this call.
        /// </summary>
        public void Generar()
        {
            foreach (Modulo v_modulo in modulos)
                v_modulo.Generar();
        }
    }
}
