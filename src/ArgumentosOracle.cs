using System;
using System.Collections.Generic;

namespace Dalrazo.Rf
{
    /// <summary>
    /// The launcher's command-line arguments, each of the form <c>clave=valor</c>.
    /// </summary>
    public class ArgumentosOracle
    {
        private readonly Dictionary<string, string> valores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ArgumentosOracle(string[] p_argumentos)
        {
            foreach (string v_argumento in p_argumentos)
            {
                int v_igual = v_argumento.IndexOf('=');
                if (v_igual > 0)
                    valores[v_argumento.Substring(0, v_igual).Trim()] = v_argumento.Substring(v_igual + 1).Trim();
            }
        }

        /// <summary>
        /// The value of the argument, or null when it is absent.
        /// </summary>
        public string this[string p_clave]
        {
            get
            {
                string v_valor;
                return valores.TryGetValue(p_clave, out v_valor) ? v_valor : null;
            }
        }
    }
}
