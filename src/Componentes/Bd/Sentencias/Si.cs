/*
 * Emits an if statement, with or without an else branch, using labels and branch instructions.
 */
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal class Si : ISentencia
    {
        private IExpresion condicion;
        private ISentencia entonces;
        private ISentencia sino;
 
        public Si(IExpresion p_condicion, ISentencia p_entonces, ISentencia p_sino)
        {
            condicion = p_condicion;
            entonces = p_entonces;
            sino = p_sino;
        }
 
        public void Generar(ILGenerator p_codigo)
        {
            if (sino == null)
            {
                var finSi = p_codigo.DefineLabel();
                condicion.Obtener(p_codigo);
                // The condition's value is tested with zero or null meaning false; long-form
                // branches fit bodies of any size.
                p_codigo.Emit(OpCodes.Brfalse, finSi);
                entonces.Generar(p_codigo);
                p_codigo.MarkLabel(finSi);
            }
            else
            {
                var sinoSi = p_codigo.DefineLabel();
                var finSi = p_codigo.DefineLabel();
                condicion.Obtener(p_codigo);
                p_codigo.Emit(OpCodes.Brfalse, sinoSi);
                entonces.Generar(p_codigo);
                // Skips the else part after the then part runs: a true condition falls into
                // entonces and then jumps to finSi, while a false one jumps straight to sinoSi.
                p_codigo.Emit(OpCodes.Br, finSi);
                p_codigo.MarkLabel(sinoSi);
                sino.Generar(p_codigo);
                p_codigo.MarkLabel(finSi);
            }
        }
    }
}
