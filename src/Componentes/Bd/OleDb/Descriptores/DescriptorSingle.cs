/*
 * Describes a non-nullable Single for database commands: a plain literal, conversion through
 * Convert.ToSingle, boxing toward the database, and parameter setup through the shared numeric
 * helper with DbType.Single.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorSingle : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Single); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
			// Convert.ToSingle narrows a Double from the provider, so 0.1 comes back as the
			// nearest float, about 0.100000001.
			return Expresion.Llamada("ToSingle", typeof(Convert), p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorBoxing(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Single);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
