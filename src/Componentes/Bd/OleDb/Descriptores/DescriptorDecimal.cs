/*
 * Describes a non-nullable Decimal for database commands: a plain literal, conversions through
 * Convert.ToDecimal and boxing, and parameter setup delegated to the shared numeric helper.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorDecimal : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Decimal); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
			return Expresion.Llamada("ToDecimal", typeof(Convert), p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorBoxing(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            // The helper receives the decorable together with DbType.Double. This descriptor sets
            // nothing on the parameter itself.
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Double);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
