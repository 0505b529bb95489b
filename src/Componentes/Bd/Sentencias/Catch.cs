/*
 * Emits one catch handler; it must be generated inside the body of a Try, after the guarded
 * statements.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Catch : ISentencia
    {
        private Excepcion excepcion;
        private ISentencia cuerpo;
 
        public Catch(Excepcion p_excepcion, ISentencia p_cuerpo)
        {
            excepcion = p_excepcion;
            cuerpo = p_cuerpo;
        }
 
        public void Generar(ILGenerator p_codigo)
        {
            p_codigo.BeginCatchBlock(excepcion.Tipo);
            // This comes right after the block opens, while the caught exception sits on the
            // evaluation stack.
            excepcion.Inicializar(p_codigo);
            cuerpo.Generar(p_codigo);
        }
    }
}
