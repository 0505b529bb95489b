/*
 * Builds a standalone DynamicMethod whose signature copies an existing MethodInfo, and hands it
 * out as a delegate. The body factory gets null instead of a This expression, because the emitted
 * method is not tied to a type under construction. ObtenerAtributo reads custom attributes
 * declared on that same MethodInfo.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;
 
namespace Dalrazo.Rf.Componentes.Bd
{
    internal class MetodoDinamico : IDecorable
    {
        private readonly MethodInfo info;
        private readonly Func<This, ISentencia> cuerpo;
 
 
        public MetodoDinamico(MethodInfo p_info, Func<This, ISentencia> p_cuerpo)
        {
            info = p_info;
            cuerpo = p_cuerpo;
        }
 
        public T ObtenerAtributo<T>()
        {
            // Inherited attributes are ignored; no match gives null, and more than one match makes
            // SingleOrDefault throw.
            var respuesta = info.GetCustomAttributes(typeof(T), false).SingleOrDefault();
            return (T)respuesta;
        }
 
        public DynamicMethod Generar()
        {
            var parametros = info.GetParameters().Select(p_info => p_info.ParameterType).ToArray();
            // The method is associated with MetodoDinamico's module, and visibility checks stay on
            // because skipVisibility is false.
            var respuesta = new DynamicMethod(info.Name, info.ReturnType, parametros, typeof(MetodoDinamico), false);
            int indice = 1;
            foreach (var parametro in info.GetParameters())
            {
                respuesta.DefineParameter(indice, ((parametro.IsIn ? ParameterAttributes.In : ParameterAttributes.None) | (parametro.IsOut ? ParameterAttributes.Out : ParameterAttributes.None)), parametro.Name);
                indice++;
            }
            var body = respuesta.GetILGenerator();
            cuerpo(null).Generar(body);
            return respuesta;
        }
 
        public Delegate GenerarDelegado(Type p_tipo)
        {
            var respuesta = Generar().CreateDelegate(p_tipo);
            return respuesta;
        }
    }
}
