/*
 * Nullable Decimal descriptor: the literal and parameter setup match the plain Decimal one, while
 * both conversions go through DescriptorNulable<Decimal>.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorDecimalNulable : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Decimal); } }
        
        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // Convert.ToDecimal is looked up by its Object signature because the name alone is
            // overloaded. The helper receives that MethodInfo together with the database value.
            return DescriptorNulable<Decimal>.Convertir(p_valorBd, typeof(Convert).GetMethod("ToDecimal", new[] { typeof(Object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return DescriptorNulable<Decimal>.ConvertirBd(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            // Uses the same DbType.Double as the non-nullable form.
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.Double);
        }

        public String FormatoLiteral { get { return "{0}"; } }
    }
}
// <<RF_INCLUDE_END>>
