using System;
using System.Reflection;
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class ConvertirValorBd<T> : ISentencia where T : struct
    {
        private IExpresion valor;
        private MethodInfo metodo;
 
        public ConvertirValorBd(IExpresion p_valor, MethodInfo p_metodo)
        {
            valor = p_valor;
            metodo = p_metodo;
        }
 
        /// <summary>
        /// Expects the value on the evaluation stack and leaves a Nullable&lt;T&gt; in its place:
        /// empty for DBNull, else the converted T wrapped by Newobj.
        /// </summary>
        public void Generar(ILGenerator p_codigo)
        {
            Label noEsNull = p_codigo.DefineLabel();
            Label esFin = p_codigo.DefineLabel();
            // Dup keeps a copy of the value for the conversion call once the comparison has
            // consumed the other copy.
            p_codigo.Emit(OpCodes.Dup);
            p_codigo.Emit(OpCodes.Ldsfld, typeof(DBNull).GetField("Value"));
            p_codigo.Emit(OpCodes.Ceq);
            p_codigo.Emit(OpCodes.Brfalse_S, noEsNull);
            // Drops the duplicated value, because this path loads an empty Nullable<T> from a
            // zero-initialized local instead.
            p_codigo.Emit(OpCodes.Pop);
            LocalBuilder local = p_codigo.DeclareLocal(typeof(Nullable<T>));
            p_codigo.Emit(OpCodes.Ldloca, local);
            p_codigo.Emit(OpCodes.Initobj, typeof(Nullable<T>));
            p_codigo.Emit(OpCodes.Ldloc, local);
            p_codigo.Emit(OpCodes.Br_S, esFin);
 
            p_codigo.MarkLabel(noEsNull);
            p_codigo.Emit(OpCodes.Call, metodo);
            p_codigo.Emit(OpCodes.Newobj, typeof(Nullable<T>).GetConstructor(new Type[] { typeof(T) }));
 
            p_codigo.MarkLabel(esFin);
        }
    }
}
