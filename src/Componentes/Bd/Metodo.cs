/*
 * Describes methods to be emitted into a type under construction, and emits them. A Metodo holds a
 * name, attributes, return type, parameter definitions and a body factory. Its Generar defines the
 * method on a TypeBuilder and names its parameters. It then asks the factory for a statement tree,
 * given a This expression for that type, and lets that tree write the IL. MetodoSobrecargado wraps
 * a Metodo and, after generating it, binds it as the override of a given MethodInfo.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;
 
namespace Dalrazo.Rf.Componentes.Bd
{
    /// <summary>
    /// Holds the name, type and In/Out direction of one parameter; Metodo.Generar and Propiedad
    /// read it to build signatures.
    /// </summary>
    internal class DefinicionParametroMetodo
    {
        /// <summary>
        /// Shared zero-length array for parameterless methods.
        /// </summary>
        public static readonly DefinicionParametroMetodo[] ParametrosVacios = new DefinicionParametroMetodo[0];
 
        public string Nombre { get; private set; }
 
        public Type Tipo { get; private set; }
 
        public bool DeEntrada { get; private set; }
 
        public bool DeSalida { get; private set; }
 
 
        public DefinicionParametroMetodo(string p_nombre, Type p_tipo, bool p_deEntrada, bool p_deSalida)
        {
            Nombre = p_nombre;
            Tipo = p_tipo;
            DeEntrada = p_deEntrada;
            DeSalida = p_deSalida;
        }
    }
 
    internal class Metodo : IMetodo
    {
        private string nombre;
        private MethodAttributes atributos;
        public Type Resultado { get; private set; }
        public DefinicionParametroMetodo[] Parametros { get; private set; }
 
        /// <summary>
        /// Called once per Generar with the This expression of the type being built; it returns the
        /// statement that emits the whole body.
        /// </summary>
        private Func<This, ISentencia> cuerpo;
 
        public Metodo(string p_nombre, MethodAttributes p_atributos, Type p_resultado, DefinicionParametroMetodo[] p_parametros, Func<This, ISentencia> p_cuerpo)
        {
            nombre = p_nombre;
            atributos = p_atributos;
            Resultado = p_resultado;
            Parametros = p_parametros;
            cuerpo = p_cuerpo;
        }
 
        public MethodBuilder Generar(TypeBuilder p_tipo)
        {
            var parametros = Parametros.Select(p_parametro => p_parametro.Tipo).ToArray();
            var respuesta = p_tipo.DefineMethod(nombre, atributos, Resultado, parametros);
            // Parameter positions start at 1 because DefineParameter uses position 0 for the
            // return value.
            int indice = 1;
            foreach (var parametro in Parametros)
            {
                respuesta.DefineParameter(indice, ((parametro.DeEntrada ? ParameterAttributes.In : ParameterAttributes.None) | (parametro.DeSalida ? ParameterAttributes.Out : ParameterAttributes.None)), parametro.Nombre);
                indice++;
            }
            var body = respuesta.GetILGenerator();
            var this_ = Dalrazo.Rf.Componentes.Bd.Expresiones.Expresion.This(p_tipo);
            cuerpo(this_).Generar(body);
            return respuesta;
        }
 
        public MetodoSobrecargado Sobrecarga(MethodInfo p_info)
        {
            return new MetodoSobrecargado(p_info, this);
        }
    }
 
    internal class MetodoSobrecargado : IMetodo
    {
        public Type Resultado { get { return metodo.Resultado; } }
        public DefinicionParametroMetodo[] Parametros { get { return metodo.Parametros; } }
 
        private MethodInfo methodInfo;
        private IMetodo metodo;
 
        public MetodoSobrecargado(MethodInfo p_info, Metodo p_metodo)
        {
            methodInfo = p_info;
            metodo = p_metodo;
        }
 
        public MethodBuilder Generar(TypeBuilder p_tipo)
        {
            var respuesta = metodo.Generar(p_tipo);
            // Records the new method as the implementation of p_info, which lets its name differ
            // from that method's name.
            p_tipo.DefineMethodOverride(respuesta, methodInfo);
            return respuesta;
        }
    }
}
