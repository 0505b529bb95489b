/*
 * Nullable DateTime descriptor: the literal and DbType match the plain DateTime one, and the
 * conversions use the DescriptorNulable<DateTime> helpers.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorDateTimeNulable : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (DateTime); } }

        /// <summary>
        /// Both halves must stay in step: the .NET format fixes the order of day, month, year,
        /// hour, minute and second that the to_date pattern parses.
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
            // The Object overload of Convert.ToDateTime is chosen by its exact signature because
            // the name alone matches several overloads.
            return DescriptorNulable<DateTime>.Convertir(p_valorBd, typeof(Convert).GetMethod("ToDateTime", new[] { typeof(Object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return DescriptorNulable<DateTime>.ConvertirBd(p_valor);
        }
    }
}
// <<RF_INCLUDE_END>>
