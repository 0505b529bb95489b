using System;
using System.Data;

using Dalrazo.Rf.Componentes.Bd.Expresiones;
using Dalrazo.Rf.Componentes.Bd.Sentencias;

namespace Dalrazo.Rf.Componentes.Bd.OleDb.Descriptores
{
    /// <summary>
    /// Describes the UInt64 mapping for nullable values, delegating both conversions to
    /// DescriptorNulable&lt;UInt64&gt; and parameter setup to the shared numeric helper.
    /// </summary>
    class DescriptorUInt64Nulable : IDescriptorTipo
    {
        #region Propiedades

        public Type Tipo
        {
            get { return typeof(UInt64); }
        }

        public string FormatoLiteral
        {
            get { return "{0}"; }
        }

        #endregion

        #region Métodos

        public IExpresion ComoValorNet(IExpresion p_valorBd)
        {
            // The conversion is fixed to the Convert.ToUInt64(object) overload, rather than
            // resolved from the value's static Tipo as in DescriptorUInt64.
            return DescriptorNulable<UInt64>.Convertir(p_valorBd,
                typeof(Convert).GetMethod("ToUInt64", new Type[] { typeof(object) }));
        }

        public IExpresion ComoValorBd(IDireccionable p_valor)
        {
            // Outgoing values are handled by DescriptorNulable<UInt64> rather than by plain
            // boxing.
            return DescriptorNulable<UInt64>.ConvertirBd(p_valor);
        }

        public ISentencia InicializacionParametroBd(Variable p_parametroBd, IDecorable p_decorable)
        {
            // Uses the same DbType.UInt64 setup as the non-nullable descriptor.
            return DescriptorTipoNumerico.InicializacionParametroBd(p_parametroBd, p_decorable, DbType.UInt64);
        }

        #endregion
    }
}
