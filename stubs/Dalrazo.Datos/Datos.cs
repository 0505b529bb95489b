// Stand-in for Dalrazo.Datos, the maker's ERP data layer, which cannot be had here. Only the
// members that Dalrazo.Rf calls, over data held in memory that its caller fills: company
// parameters, articles with their equivalent codes, screen prompts and alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrazo.Datos.Entidades;

namespace Dalrazo.Datos
{
    public interface IContexto
    {
        Param_pkg Param_pkg { get; }

        IList<Articulo> Articulos { get; }

        /// <summary>Prompts by screen, then by key.</summary>
        IDictionary<string, IDictionary<string, string>> Prompts { get; }

        /// <summary>Alerts by screen and code (key "screen/code").</summary>
        IDictionary<string, Alerta> Alertas { get; }
    }

    public interface IConector
    {
        T Ejecutar<T>(Func<IContexto, T> p_funcion);
    }

    public class Contexto : IContexto
    {
        public Param_pkg Param_pkg { get; } = new Param_pkg();
        public IList<Articulo> Articulos { get; } = new List<Articulo>();
        public IDictionary<string, IDictionary<string, string>> Prompts { get; } = new Dictionary<string, IDictionary<string, string>>();
        public IDictionary<string, Alerta> Alertas { get; } = new Dictionary<string, Alerta>();
    }

    /// <summary>
    /// Runs each function with the context it was given, as the real connector runs it inside a
    /// database session.
    /// </summary>
    public class Conector : IConector
    {
        private readonly IContexto contexto;

        public Conector(IContexto p_contexto)
        {
            contexto = p_contexto;
        }

        public T Ejecutar<T>(Func<IContexto, T> p_funcion)
        {
            return p_funcion(contexto);
        }
    }

    public class Param_pkg
    {
        private readonly Dictionary<string, string> valores = new Dictionary<string, string>();

        public void Establecer(string p_grupo, string p_empresa, string p_parametro, string p_valor)
        {
            valores[p_grupo + "/" + p_empresa + "/" + p_parametro] = p_valor;
        }

        /// <summary>The company parameter, or null when it is not set.</summary>
        public string DAME_PARAM_EMP(string p_grupo, string p_empresa, string p_parametro)
        {
            string v_valor;
            return valores.TryGetValue(p_grupo + "/" + p_empresa + "/" + p_parametro, out v_valor) ? v_valor : null;
        }
    }

    public static class UtilidadesArticulo
    {
        /// <summary>An active article of the group whose code, or whose equivalent code of the given type, is p_codigo.</summary>
        public static Articulo ObtenerArticulo(IContexto p_contexto, Grupo p_grupo, string p_codigo, string p_tipoEquivalencia)
        {
            return Buscar(p_contexto, p_grupo, p_codigo, p_tipoEquivalencia).FirstOrDefault(p_articulo => p_articulo.Activo);
        }

        /// <summary>As ObtenerArticulo, inactive articles included.</summary>
        public static Articulo ObtenerArticuloTodos(IContexto p_contexto, Grupo p_grupo, string p_codigo, string p_tipoEquivalencia)
        {
            return Buscar(p_contexto, p_grupo, p_codigo, p_tipoEquivalencia).FirstOrDefault();
        }

        private static IEnumerable<Articulo> Buscar(IContexto p_contexto, Grupo p_grupo, string p_codigo, string p_tipoEquivalencia)
        {
            var v_delGrupo = p_contexto.Articulos.Where(p_articulo => p_articulo.Grupo.Codigo == p_grupo.Codigo).ToList();
            return v_delGrupo.Where(p_articulo => p_articulo.Codigo == p_codigo)
                .Concat(v_delGrupo.Where(p_articulo => p_articulo.Equivalencias.Any(p_equivalencia => p_equivalencia.Key == p_codigo && p_equivalencia.Value == p_tipoEquivalencia)));
        }
    }

    public static class UtilidadesContexto
    {
        /// <summary>The prompts of a screen by key; empty when the screen has none.</summary>
        public static IDictionary<string, string> ObtenerPrompts(IContexto p_contexto, string p_formato)
        {
            IDictionary<string, string> v_prompts;
            if (p_formato != null && p_contexto.Prompts.TryGetValue(p_formato, out v_prompts))
                return new Dictionary<string, string>(v_prompts);
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// The alert of a screen and code, its text formatted with the arguments. An unknown alert
        /// comes back with no text and no buttons.
        /// </summary>
        public static Alerta ObtenerAlerta(IContexto p_contexto, string p_formato, string p_codigo, params object[] p_argumentos)
        {
            Alerta v_alerta;
            if (!p_contexto.Alertas.TryGetValue(p_formato + "/" + p_codigo, out v_alerta))
                return new Alerta();
            return new Alerta
            {
                Texto = v_alerta.Texto == null ? null : string.Format(v_alerta.Texto, p_argumentos),
                Boton1 = v_alerta.Boton1,
                Boton2 = v_alerta.Boton2,
                Boton3 = v_alerta.Boton3,
                Boton4 = v_alerta.Boton4,
                Boton5 = v_alerta.Boton5,
                BotonPredeterminado = v_alerta.BotonPredeterminado
            };
        }
    }

    public class Alerta
    {
        public string Texto { get; set; }
        public string Boton1 { get; set; }
        public string Boton2 { get; set; }
        public string Boton3 { get; set; }
        public string Boton4 { get; set; }
        public string Boton5 { get; set; }
        public int BotonPredeterminado { get; set; } = 1;

        /// <summary>The alert shown when neither the requested alert nor the fallback one exists.</summary>
        public static Alerta AlertaError(string p_formato, string p_codigo)
        {
            return new Alerta
            {
                Texto = string.Format("No existe la alerta '{0}' de la pantalla '{1}'.", p_codigo, p_formato),
                Boton1 = "Reintentar",
                Boton2 = "Cancelar"
            };
        }
    }
}

namespace Dalrazo.Datos.Entidades
{
    public class Grupo
    {
        public string Codigo { get; set; }
    }

    public interface IEmpresa
    {
        string Codigo { get; }

        Grupo Grupo { get; }
    }

    public class Empresa : IEmpresa
    {
        public string Codigo { get; set; }
        public Grupo Grupo { get; set; }
    }

    public class Almacen
    {
        public string Codigo { get; set; }
    }

    public class Articulo
    {
        public Grupo Grupo { get; set; }
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public bool Activo { get; set; } = true;

        /// <summary>Equivalent codes (bar codes and the like), each with its equivalence type.</summary>
        public IDictionary<string, string> Equivalencias { get; } = new Dictionary<string, string>();
    }
}
