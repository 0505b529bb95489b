/*
 * Factory and extension methods that build IExpresion nodes, each of which writes IL onto an
 * ILGenerator only when its Obtener is called. The extension forms let one node act as the
 * receiver (enlace) of a field, call or property, so trees can be chained. Llamada and Propiedad
 * do their reflection lookups here, when the node is built. ValorInstanciaTipo resolves its
 * constructor only at emit time. Parametro maps a ParameterInfo to a Parametro, unwrapping by-ref
 * types and deriving a direction.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal static partial class Expresion
    {
        #region Métodos

        /// <summary>
        /// Value types are wrapped in ValorBoxing so the result is an object reference. Reference
        /// types are returned unchanged, with no extra IL.
        /// </summary>
        public static IExpresion ComoReferencia(this IExpresion p_enlace)
        {
            if (p_enlace.Tipo.IsValueType)
                return new ValorBoxing(p_enlace);
            else
                return p_enlace;
        }

        public static ValorCampo Campo(this IDireccionable p_enlace, Campo p_campo)
        {
            ValorCampo campo;

            // The node's static type comes from the field's own Tipo.
            campo = new ValorCampo(p_enlace, p_campo, p_campo.Tipo);

            return campo;
        }

        public static ConstanteEntera Entero(int p_valor)
        {
            ConstanteEntera entero;

            entero = new ConstanteEntera(p_valor);

            return entero;
        }

        public static Excepcion Excepcion(Type p_tipo)
        {
            Excepcion excepcion;

            excepcion = new Excepcion(p_tipo);

            return excepcion;
        }

        public static IExpresion ComoValorNet(this IExpresion p_valorBd, IDescriptorTipo p_descriptor)
        {
            IExpresion resultado;

            // The descriptor decides which conversion node to build. For example,
            // DescriptorMsdaoraString returns a ValorBdAString.
            resultado = p_descriptor.ComoValorNet(p_valorBd);

            return resultado;
        }

        public static ValorIgual Igual(IExpresion p_primero, IExpresion p_segundo)
        {
            ValorIgual igual;

            igual = new ValorIgual(p_primero, p_segundo);

            return igual;
        }

        public static ValorIgual No(IExpresion p_valor)
        {
            ValorIgual igual;

            // Compares the value with 0, so the result is 1 only when the value is 0 (false).
            igual = new ValorIgual(p_valor, Entero(0));

            return igual;
        }

        public static ValorInstanciaConstructor Instancia(Constructor p_constructor, params IExpresion[] p_parametros)
        {
            ValorInstanciaConstructor instancia;

            // The constructor is resolved through its builder when the IL is emitted.
            instancia = new ValorInstanciaConstructor(p_parametros, p_constructor);

            return instancia;
        }

        public static ValorInstanciaTipo Instancia(Type p_tipo, params IExpresion[] p_parametros)
        {
            ValorInstanciaTipo instancia;

            // ValorInstanciaTipo looks the constructor up when it emits.
            instancia = new ValorInstanciaTipo(p_parametros, p_tipo);

            return instancia;
        }

        public static ValorLlamada Llamada(string p_nombre, Type p_tipo, params IExpresion[] p_parametros)
        {
            ValorLlamada llamada;

            // A null receiver makes ValorLlamada push no instance, which suits static methods.
            llamada = Llamada(null, p_nombre, p_tipo, p_parametros);

            return llamada;
        }

        public static ValorLlamada Llamada(this IExpresion p_enlace, string p_nombre, Type p_tipo, params IExpresion[] p_parametros)
        {
            Type[] tipos;
            MethodInfo metodo;
            ValorLlamada llamada;

            if (p_tipo == null)
                throw new ArgumentNullException("p_tipo");

            // The overload is chosen from each argument's static Tipo. Example:
            // Llamada("ToUInt64", typeof(Convert), x), where x.Tipo is object, resolves
            // Convert.ToUInt64(object). A null argument array makes ValorLlamada throw
            // ArgumentNullException.
            tipos = p_parametros == null ? Type.EmptyTypes : p_parametros.Select(p_valor => p_valor.Tipo).ToArray();
            // If no method matches, GetMethod returns null and the ValorLlamada constructor throws
            // ArgumentNullException for p_metodo.
            metodo = p_tipo.GetMethod(p_nombre, tipos);
            llamada = new ValorLlamada(p_enlace, p_parametros, metodo);

            return llamada;
        }

        public static Nulo Nulo
        {
            // Each read creates a new Nulo instance.
            get { return new Nulo(); }
        }

        public static Parametro Parametro(ParameterInfo p_info)
        {
            // Keeps the parameter's own position.
            return Parametro(p_info, p_info.Position);
        }

        public static Parametro Parametro(ParameterInfo p_info, int p_nuevaPosicion)
        {
            Type tipo;
            Parametro parametro;

            tipo = null;
            // A by-ref type such as Int32& is reduced to its element type Int32.
            if (p_info.ParameterType.IsByRef)
                tipo = p_info.ParameterType.GetElementType();
            else
                tipo = p_info.ParameterType;

            // OutAttribute takes precedence: an out parameter, which is also by-ref, gets Salida.
            // A ref parameter gets Entrada | Salida, and any other parameter gets Entrada.
            // Example: 'ref int x' becomes type int with Entrada | Salida.
            parametro = new Parametro(p_nuevaPosicion, p_info.Name, tipo,
                    p_info.IsDefined(typeof(OutAttribute), false) ? Direccion.Salida :
                    p_info.ParameterType.IsByRef ? Direccion.Entrada | Direccion.Salida : Direccion.Entrada,
                    new FachadaICustomAttributeProvider(p_info));

            return parametro;
        }

        public static Parametro Parametro(int p_posicion, string p_nombre, Type p_tipo, Direccion p_direccion,
            IDecorable p_atributos = null)
        {
            return new Parametro(p_posicion, p_nombre, p_tipo, p_direccion, p_atributos);
        }

        public static ValorPropiedad Propiedad(string p_nombre, Type p_tipo)
        {
            PropertyInfo propiedad;

            // The property is looked up by name alone. The null receiver is for a static property.
            propiedad = p_tipo.GetProperty(p_nombre);

            return new ValorPropiedad(null, propiedad);
        }

        public static ValorPropiedad Propiedad(this IExpresion p_enlace, string p_nombre, Type p_tipo)
        {
            PropertyInfo propiedad;

            // The property is looked up on p_tipo, which is given separately from the receiver's
            // own Tipo.
            propiedad = p_tipo.GetProperty(p_nombre);

            return new ValorPropiedad(p_enlace, propiedad);
        }

        public static ConstanteTexto Texto(string p_valor)
        {
            return new ConstanteTexto(p_valor);
        }

        public static This This(Type p_tipo)
        {
            return new This(p_tipo);
        }

        #endregion
    }
}
