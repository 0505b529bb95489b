/*
 * Nullable Int64 descriptor: the literal and parameter setup match the plain Int64 one, and both
 * conversions use the DescriptorNulable<Int64> helpers.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorInt64Nulable : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Int64); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // Only the Object overload of Convert.ToInt64 is taken. It is found by exact signature
            // because the name alone is overloaded.
            return DescriptorNulable<Int64>.Convertir(p_valorBd, typeof(Convert).GetMethod("ToInt64", new[] { typeof(Object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            // Unlike the plain form, no ValorBoxing is built here.
            return DescriptorNulable<Int64>.ConvertirBd(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Int64);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
