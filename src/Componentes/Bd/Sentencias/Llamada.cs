/*
 * The statement form of a method call: it finds the method on a type by name and argument types,
 * emits the call and discards any result.
 */
using System;
using System.Linq;
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Llamada : ISentencia
    {
        private IExpresion receptor;
        private string nombre;
        private Type tipo;
        private IExpresion[] parametros;
 
        public Llamada(IExpresion p_receptor, string p_nombre, Type p_tipo, IExpresion[] p_parametros)
        {
            receptor = p_receptor;
            nombre = p_nombre;
            tipo = p_tipo;
            parametros = p_parametros;
        }
 
        public void Generar(ILGenerator p_codigo)
        {
            // Overload matching uses the static Tipo of each argument expression; null arguments
            // select a parameterless overload.
            var parametros_tipos = parametros == null ? Type.EmptyTypes : parametros.Select(p_valor => p_valor.Tipo).ToArray();
            var info = tipo.GetMethod(nombre, parametros_tipos);
            var valor = new ValorLlamada(receptor, parametros, info);
            valor.Obtener(p_codigo);
            // Popping a non-void result leaves the stack as it was, as a statement must.
            if (info.ReturnType != typeof(void))
                p_codigo.Emit(OpCodes.Pop);
        }
    }
}
