/*
 * Describes a non-nullable Int16 for database commands: a plain literal, conversion through
 * Convert.ToInt16, boxing toward the database, and parameter setup through the shared numeric
 * helper with DbType.Int16.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorInt16 : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Int16); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767, such as
            // a stored 40000.
            return Expresion.Llamada("ToInt16", typeof(Convert), p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorBoxing(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Int16);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
