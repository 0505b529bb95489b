/*
 * Nullable Int32 descriptor: the literal and parameter setup match the plain Int32 one, and both
 * conversions use the DescriptorNulable<Int32> helpers.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorInt32Nulable : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Int32); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // Only the Object overload of Convert.ToInt32 is taken. It is found by exact signature
            // because a lookup by name alone would be ambiguous.
            return DescriptorNulable<Int32>.Convertir(p_valorBd, typeof(Convert).GetMethod("ToInt32", new[] { typeof(Object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            // Unlike the plain form, no ValorBoxing is built here.
            return DescriptorNulable<Int32>.ConvertirBd(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Int32);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
