/*
 * Describes a non-nullable UInt16 for database commands: a plain literal, conversion through
 * Convert.ToUInt16, boxing toward the database, and parameter setup through the shared numeric
 * helper with DbType.UInt16.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorUInt16 : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (UInt16); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // Convert.ToUInt16 rejects negative values, so a stored -1 throws OverflowException,
            // as does anything above 65535.
            return Expresion.Llamada("ToUInt16", typeof(Convert), p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorBoxing(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.UInt16);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
