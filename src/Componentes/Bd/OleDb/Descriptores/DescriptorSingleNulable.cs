/*
 * Nullable Single descriptor: the literal and parameter setup match the plain Single one, and both
 * conversions use the DescriptorNulable<Single> helpers.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorSingleNulable : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Single); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // Only the Object overload of Convert.ToSingle is taken. It is found by exact
            // signature because the name alone is overloaded.
            return DescriptorNulable<Single>.Convertir(p_valorBd, typeof(Convert).GetMethod("ToSingle", new[] { typeof(Object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            // Unlike the plain form, no ValorBoxing is built here.
            return DescriptorNulable<Single>.ConvertirBd(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Single);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
