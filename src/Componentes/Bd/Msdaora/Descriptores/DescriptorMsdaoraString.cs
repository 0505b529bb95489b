/*
 * Describes how strings map to parameters and results for this provider: a quoted literal format,
 * an Object parameter type with an optional size, and conversion nodes in each direction.
 */
using System;
using System.Data;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

namespace Dalrazo.Rf.Componentes.Bd.Msdaora.Descriptores
{
    internal class DescriptorMsdaoraString : IDescriptorTipo
    {
        #region Propiedades

        public Type Tipo
        {
            get { return typeof(String); }
        }

        public string FormatoLiteral
        {
            // The value is placed between single quotes. Example: abc becomes 'abc'.
            get { return "'{0}'"; }
        }

        #endregion

        #region Métodos

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            // DbType is assigned through an int constant, the underlying value of DbType.Object,
            // because ConstanteEntera only pushes ints.
            ISentencia sentencia = Sentencia.Asignacion(
                p_parametroBd.Propiedad("DbType", typeof(IDataParameter)),
                Expresion.Entero((int)DbType.Object)
            );

            // Size is set only when the decorated member carries a SizeAttribute. Example:
            // StringLength 50 adds Size = 50 after DbType.
            SizeAttribute longitud = p_decorable.ObtenerAtributo<SizeAttribute>();
            if (longitud != null)
            {
                sentencia = sentencia.Luego(Sentencia.Asignacion(
                    p_parametroBd.Propiedad("Size", typeof(IDbDataParameter)),
                    Expresion.Entero(longitud.StringLength)
                ));
            }

            return sentencia;
        }

        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // DBNull and empty strings read back as null.
            return new ValorBdAString(p_valorBd);
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            return new ValorStringABd(p_valor);
        }

        #endregion
    }
}
