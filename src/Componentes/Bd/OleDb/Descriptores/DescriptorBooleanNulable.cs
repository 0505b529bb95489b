/*
 * Nullable counterpart of the Boolean descriptor: the literal and the parameter typing match it,
 * while both conversions go through the shared DescriptorNulable<Boolean> helpers.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorBooleanNulable : IDescriptorTipo
    {
        public Type Tipo { get { return typeof (Boolean); } }

        public String FormatoLiteral { get { return "{0}"; } }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            return Sentencia.Asignacion(
                Expresion.Propiedad(p_parametroBd, "DbType", typeof (IDataParameter)),
                Expresion.Entero((Int32) DbType.Boolean));
        }

        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // GetMethod gets an Object parameter list because Convert has many ToBoolean
            // overloads, and a lookup by name alone would be ambiguous. The Object overload takes
            // the boxed value as it comes from the database.
            return DescriptorNulable<Boolean>.Convertir(p_valorBd, typeof(Convert).GetMethod("ToBoolean", new[] { typeof(Object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return DescriptorNulable<Boolean>.ConvertirBd(p_valor);
        }
    }
}
// <<RF_INCLUDE_END>>
