/*
 * Expression that reads or writes a property through its accessor methods, optionally on the
 * object produced by another expression. Obtener pushes that object and then calls the getter.
 * Establecer pushes the object, then the value, then calls the setter, which is the stack order an
 * instance setter expects. A null enlace pushes no object, which is the form a static property
 * needs.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    internal class ValorPropiedad : IExpresion, IAsignable
    {
        private IExpresion enlace;
        private PropertyInfo propiedad;

        public Type Tipo { get { return this.propiedad.PropertyType; } }

        public ValorPropiedad(IExpresion p_enlace, PropertyInfo p_propiedad)
        {
            this.enlace = p_enlace;
            this.propiedad = p_propiedad;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            if (this.enlace != null) this.enlace.Obtener(p_codigo);

            MethodInfo metodoGet = propiedad.GetGetMethod();

            // Virtual accessors use callvirt so that overrides are dispatched; the others use
            // call.
            if (metodoGet.IsVirtual) p_codigo.Emit(OpCodes.Callvirt, metodoGet); else p_codigo.Emit(OpCodes.Call, metodoGet);
        }

        public void Establecer(IExpresion p_valor, ILGenerator p_codigo)
        {
            if (this.enlace != null) this.enlace.Obtener(p_codigo);

            p_valor.Obtener(p_codigo);

            MethodInfo metodoSet = this.propiedad.GetSetMethod();

            if (metodoSet.IsVirtual) p_codigo.Emit(OpCodes.Callvirt, metodoSet); else p_codigo.Emit(OpCodes.Call, metodoSet);
        }
    }
}
