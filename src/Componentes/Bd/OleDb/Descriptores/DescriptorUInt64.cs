/*
 * Describes how UInt64 maps to parameters and results: an unquoted literal, a boxed value going
 * out, Convert.ToUInt64 coming back, and numeric parameter setup with DbType.UInt64.
 */
using System;
using System.Data;

using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
    internal class DescriptorUInt64 : IDescriptorTipo
    {
        #region Propiedades

        public Type Tipo
        {
            get { return typeof(UInt64); }
        }

        public string FormatoLiteral
        {
            get { return "{0}"; }
        }

        #endregion

        #region Métodos

        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // The ToUInt64 overload is picked from the database expression's static Tipo, through
            // Expresion.Llamada.
            return Expresion.Llamada("ToUInt64", typeof(Convert), p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            // The value is boxed so it can be stored as an object.
            return new ValorBoxing(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            // Shared numeric setup, with only the DbType varying.
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.UInt64);
        }

        #endregion
    }
}
