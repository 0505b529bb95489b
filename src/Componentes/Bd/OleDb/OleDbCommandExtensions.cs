using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

// <<RF_INCLUDE_BEGIN>>
namespace Dalrazo.Rf.Componentes.Bd.OleDb
{
    /// <summary>
    /// Rewrites a command that uses named parameters into one that uses positional "?"
    /// placeholders, for providers that bind by position only.
    /// </summary>
    public static class OleDbCommandExtensions
    {
        /// <summary>
        /// https://stackoverflow.com/questions/15223236/positional-and-named-parameter-binding-in-oledbcommand
        /// </summary>
        /// <param name="p_comando"></param>
        public static void ConvertNamedParametersToPositionalParameters(IDbCommand p_comando)
        {
            List<IDbDataParameter> v_nuevosParametros = new List<IDbDataParameter>();

            // Every "@name" token of a parameter becomes "?" in text order, so a name used twice
            // yields two placeholders and two copied parameters, keeping position and value in step.
            p_comando.CommandText = Regex.Replace(
                p_comando.CommandText,
                "(@\\w*)",
                match =>
                {
                    // The comparison prefixes "@" to ParameterName, so parameters must be stored
                    // without the "@"; a stored "@id" would never match.
                    IDbDataParameter v_parametro = p_comando.Parameters.OfType<IDbDataParameter>().FirstOrDefault(a => "@" + a.ParameterName == match.Groups[1].Value);

                    // An unmatched token, such as a database link, stays as it is.
                    if (v_parametro != null)
                    {
                        // The count before adding gives zero-based names: the first match is
                        // "@parameter0", the second "@parameter1".
                        int count = v_nuevosParametros.Count;

                        // A fresh parameter is built per occurrence because one parameter object
                        // cannot sit twice in the collection.
                        IDbDataParameter v_nuevoParametro = p_comando.CreateParameter();
                        v_nuevoParametro.ParameterName = "@parameter" + count;
                        v_nuevoParametro.Direction = v_parametro.Direction;
                        v_nuevoParametro.DbType = v_parametro.DbType;
                        v_nuevoParametro.Size = v_parametro.Size;
                        v_nuevoParametro.Scale = v_parametro.Scale;
                        v_nuevoParametro.Precision = v_parametro.Precision;
                        v_nuevoParametro.Value = v_parametro.Value;

                        v_nuevosParametros.Add(v_nuevoParametro);
                    }

                    return v_parametro != null ? "?" : match.Value;
                });

            // Clearing must follow the rewrite, since the lookup above reads the original
            // parameters.
            p_comando.Parameters.Clear();

            // Added in match order, which is the order the positional placeholders expect.
            foreach (IDbDataParameter v_parametro in v_nuevosParametros)
                p_comando.Parameters.Add(v_parametro);
        }
    }
}
// <<RF_INCLUDE_END>>
