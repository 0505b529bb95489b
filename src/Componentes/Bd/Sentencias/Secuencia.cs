/*
 * Joins two statements so that the IL of the first comes before that of the second; chains of
 * these form longer sequences.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Secuencia : ISentencia
    {
        private ISentencia primera;
        private ISentencia segunda;
 
        public Secuencia(ISentencia p_primera, ISentencia p_segunda)
        {
            primera = p_primera;
            segunda = p_segunda;
        }
 
        public void Generar(ILGenerator p_codigo)
        {
            primera.Generar(p_codigo);
            segunda.Generar(p_codigo);
        }
    }
}
