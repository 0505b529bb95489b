/*
 * Module entry point like IModulo, but it takes a warehouse and a dictionary of named parameters
 * in place of an untyped context.
 */
using Dalrazo.Datos;
using Dalrazo.Datos.Entidades;
using System.Collections.Generic;
using System.Drawing;

namespace Dalrazo.Rf {
    public interface IModulo2 {
        void Ejecutar(IConector p_conector, string p_nombre, Image p_icono, IEmpresa p_empresa, Almacen p_almacen,
            IDictionary<string, object> p_parametros);
    }
}
