/*
 * Nullable UInt32 descriptor: the literal and parameter setup match the plain UInt32 one, and both
 * conversions use the DescriptorNulable<UInt32> helpers.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorUInt32Nulable : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (UInt32); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // Only the Object overload of Convert.ToUInt32 is taken. It is found by exact
            // signature because the name alone is overloaded.
            return DescriptorNulable<UInt32>.Convertir(p_valorBd, typeof(Convert).GetMethod("ToUInt32", new[] { typeof(Object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            // Unlike the plain form, no ValorBoxing is built here.
            return DescriptorNulable<UInt32>.ConvertirBd(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.UInt32);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
