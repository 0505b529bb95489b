/*
 * Nullable Double descriptor: the literal and parameter setup match the plain Double one, and both
 * conversions go through DescriptorNulable<Double>.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorDoubleNulable : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Double); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            return DescriptorNulable<Double>.Convertir(p_valorBd, typeof(Convert).GetMethod("ToDouble", new[] { typeof(Object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            // Values bound for the database go through the helper here, where the non-nullable
            // form uses plain boxing.
            return DescriptorNulable<Double>.ConvertirBd(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Double);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
