/*
 * Supplies, for a non-nullable Boolean, what a command builder needs: a literal format, a
 * statement that types a parameter, and expressions converting between database and .NET values.
 * Each member returns an expression or statement object and converts nothing itself.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorBoolean : IDescriptorTipo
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
            // Because Convert.ToBoolean is used, a boxed integer 1 from the provider becomes true.
            return Expresion.Llamada("ToBoolean", typeof(Convert), p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorBoxing(p_valor);
        }
    }
}
// <<RF_INCLUDE_END>>
