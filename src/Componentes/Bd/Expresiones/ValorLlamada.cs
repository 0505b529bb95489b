using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    /// <summary>
    /// Calls a method found by reflection, after pushing an optional receiver and then each
    /// argument in order. The call's result, if any, is left on the stack.
    /// </summary>
    internal class ValorLlamada : IExpresion
    {
        #region Variables

        private IExpresion enlace;
        private IExpresion[] parametros;
        private MethodInfo metodo;

        #endregion

        #region Propiedades

        public Type Tipo
        {
            // A method returning void gives typeof(void) here, and no value is left on the stack.
            get { return this.metodo.ReturnType; }
        }

        #endregion

        #region Métodos

        public ValorLlamada(IExpresion p_enlace, IExpresion[] p_parametros, MethodInfo p_metodo)
        {
            // The arguments and the method are checked here, so a failed lookup in
            // Expresion.Llamada surfaces at construction rather than at emit time.
            if (p_parametros == null)
                throw new ArgumentNullException("p_parametros");
            if (p_metodo == null)
                throw new ArgumentNullException("p_metodo");

            this.enlace = p_enlace;
            this.parametros = p_parametros;
            this.metodo = p_metodo;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            if(p_codigo == null)
                throw new ArgumentNullException("p_codigo");

            // Static calls have no receiver, so nothing is pushed before the arguments.
            if (this.enlace != null)
                this.enlace.Obtener(p_codigo);

            foreach (IExpresion parametro in this.parametros)
                parametro.Obtener(p_codigo);

            // Virtual methods use Callvirt for dynamic dispatch. Others, such as the static
            // Convert.ToUInt64, use Call.
            if (this.metodo.IsVirtual)
                p_codigo.Emit(OpCodes.Callvirt, this.metodo);
            else
                p_codigo.Emit(OpCodes.Call, this.metodo);
        }

        #endregion
    }
}
