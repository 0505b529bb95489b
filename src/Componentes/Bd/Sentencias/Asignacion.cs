/*
 * A statement that stores an expression's value into an assignable target; the target decides the
 * IL for loading the value and storing it.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Asignacion : ISentencia
    {
        private IAsignable asignable;
        private IExpresion valor;
 
        public Asignacion(IAsignable p_asignable, IExpresion p_valor)
        {
            asignable = p_asignable;
            valor = p_valor;
        }
 
        public void Generar(ILGenerator p_codigo)
        {
            asignable.Establecer(valor, p_codigo);
        }
    }
}
