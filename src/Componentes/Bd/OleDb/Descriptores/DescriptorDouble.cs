using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	/// <summary>
	/// Non-nullable Double with an unquoted literal.
	/// </summary>
	internal class DescriptorDouble : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Double); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
			return Expresion.Llamada("ToDouble", typeof(Convert), p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorBoxing(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            // Shared numeric setup receives DbType.Double and the decorated member.
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Double);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
