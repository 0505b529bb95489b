using System;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ValorStringABd : IExpresion
    {
        private IExpresion valor;

        public Type Tipo { get { return typeof(string); } }

        public ValorStringABd(IExpresion p_valor)
        {
            this.valor = p_valor;
        }

        /// <summary>
        /// Leaves a string that is never null: a null reference becomes an empty string, and any
        /// other reference passes through unchanged.
        /// </summary>
        public void Obtener(ILGenerator p_codigo)
        {
            Label finValido = p_codigo.DefineLabel();
            
            this.valor.Obtener(p_codigo);
            p_codigo.Emit(OpCodes.Dup); // duplicar el dato del tope de la pila (uno para la deteccion de nulo y otro para dejarlo en la pila)
            
            // brtrue consumes the duplicate. A non-null value jumps with the original still on the
            // stack; a null one falls through to the pop.
            p_codigo.Emit(OpCodes.Brtrue, finValido);
            p_codigo.Emit(OpCodes.Pop);
            p_codigo.Emit(OpCodes.Ldstr, ""); // si estaba a null dejar una cadena vacia en la pila

            p_codigo.MarkLabel(finValido);
        }
    }
}
