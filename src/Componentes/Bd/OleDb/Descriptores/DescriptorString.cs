/*
 * Describes a String for database commands: a quoted literal, DbType.String with an optional
 * length on the parameter, and dedicated ValorBdAString and ValorStringABd conversions instead of
 * Convert or boxing.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
	internal class DescriptorString : IDescriptorTipo
    {
		public Type Tipo { get { return typeof (String); } }

        public String FormatoLiteral { get { return "'{0}'"; } }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            ISentencia v_sentencia = Sentencia.Asignacion(
                Expresion.Propiedad(p_parametroBd, "DbType", typeof (IDataParameter)),
                Expresion.Entero((Int32) DbType.String));

            // A member without a SizeAttribute leaves the parameter size unset, so only the DbType
            // assignment is returned.
            var v_atributoSize = p_decorable.ObtenerAtributo<SizeAttribute>();

            if (v_atributoSize != null)
            {
                // Size is declared on IDbDataParameter, not IDataParameter, which is why the
                // declaring type differs. A StringLength of 50 chains the DbType assignment and
                // then Size = 50.
                v_sentencia = Sentencia.Luego(
                    v_sentencia,
                    Sentencia.Asignacion(
                        Expresion.Propiedad(p_parametroBd, "Size", typeof (IDbDataParameter)),
                        Expresion.Entero(v_atributoSize.StringLength)));
            }

            return v_sentencia;
        }

        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            return new ValorBdAString(p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorStringABd(p_valor);
        }
    }
}
// <<RF_INCLUDE_END>>
