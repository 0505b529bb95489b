/*
 * Describes a non-nullable DateTime for database commands: an inline to_date literal, the
 * parameter typing, and the conversion expressions in both directions.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorDateTime : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (DateTime); } }

        /// <summary>
        /// The .NET format writes day, month, four-digit year and 24-hour time, and the to_date
        /// pattern reads them back in the same order. The '/' in the .NET part is the culture's
        /// date separator.
        /// </summary>
        public String FormatoLiteral { get { return @"to_date('{0:dd/MM/yyyy HH:mm:ss}', 'dd/mm/yyyy hh24:mi:ss')"; } }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return Sentencia.Asignacion(
                Expresion.Propiedad(p_parametroBd, "DbType", typeof (IDataParameter)),
                Expresion.Entero((Int32) DbType.DateTime));
        }

        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            return Expresion.Llamada("ToDateTime", typeof(Convert), p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorBoxing(p_valor);
        }
    }
}
// <<RF_INCLUDE_END>>
