/*
 * Static factories for the statement classes, plus extension methods that chain statements. Luego
 * folds a list into nested Secuencia nodes, and LuegoSi appends a statement only when a condition
 * holds. Try with catch blocks appends those blocks to the guarded body, so their IL lands inside
 * the exception block.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Dalrazo.Rf.Componentes.Bd.Expresiones;
 
namespace Dalrazo.Rf.Componentes.Bd.Sentencias
{
    internal static class Sentencia
    {
        public static ISentencia Asignacion(IAsignable p_asignable, IExpresion p_valor)
        {
            return new Asignacion(p_asignable, p_valor);
        }
 
        public static Catch Catch(Excepcion p_excepcion, ISentencia p_cuerpo)
        {
            return new Catch(p_excepcion, p_cuerpo);
        }
 
        /// <summary>
        /// The Excepcion is created before the body so that the body factory can refer to the
        /// caught exception.
        /// </summary>
        public static Catch Catch<TExcepcion>(Func<Excepcion, ISentencia> p_cuerpo)
        {
            var excepcion = new Excepcion(typeof(TExcepcion));
            var cuerpo = p_cuerpo(excepcion);
            return new Catch(excepcion, cuerpo);
        }
 
        public static ConvertirValorBd<T> ConvertirValorBd<T>(IExpresion p_valor, MethodInfo p_metodo) where T : struct { return new ConvertirValorBd<T>(p_valor, p_metodo); }
 
        public static Si Si(IExpresion p_condicion, ISentencia p_entonces)
        {
            return new Si(p_condicion, p_entonces, null);
        }
 
        public static Si Si(IExpresion p_condicion, ISentencia p_entonces, ISentencia p_sino)
        {
            return new Si(p_condicion, p_entonces, p_sino);
        }
 
        public static ISentencia Llamada(string p_nombre, Type p_tipo, params IExpresion[] p_parametros)
        {
            return new Llamada(null, p_nombre, p_tipo, p_parametros);
        }
 
        public static ISentencia Llamada(IExpresion p_receptor, string p_nombre, Type p_tipo, params IExpresion[] p_parametros)
        {
            return new Llamada(p_receptor, p_nombre, p_tipo, p_parametros);
        }
 
        public static ISentencia Nop()
        {
            return new Nop();
        }
 
        public static Rethrow Rethrow()
        {
            return new Rethrow();
        }
 
        public static Return Return()
        {
            return new Return(null);
        }
 
        public static Return Return(IExpresion p_valor)
        {
            return new Return(p_valor);
        }
 
        public static ISentencia Luego(this ISentencia p_primera, ISentencia p_segunda)
        {
            return new Secuencia(p_primera, p_segunda);
        }
 
        public static ISentencia Luego(this ISentencia p_primera, IEnumerable<ISentencia> p_continuacion)
        {
            // DefaultIfEmpty on an empty sequence yields just p_primera, so the fold always has a
            // seed and an empty continuation returns p_primera unchanged; for a with [b, c], the
            // result is Secuencia(Secuencia(a, b), c).
            var respuesta = Enumerable.Empty<ISentencia>()
                .DefaultIfEmpty(p_primera)
                .Concat(p_continuacion)
                .Aggregate((ISentencia a, ISentencia b) => a.Luego(b));
            return respuesta;
        }
 
        public static ISentencia LuegoSi(this ISentencia p_primera, bool p_condicion, Func<ISentencia> p_segunda)
        {
            // p_segunda is invoked only when the condition holds, so its statement is not built
            // otherwise.
            if (p_condicion)
                return new Secuencia(p_primera, p_segunda());
            return p_primera;
        }
 
 
        public static Throw Throw(IExpresion p_excepcion)
        {
            return new Throw(p_excepcion);
        }
 
        public static Try Try(ISentencia p_cuerpo)
        {
            return new Try(p_cuerpo);
        }
 
        public static Try Try(ISentencia p_cuerpo, params Catch[] p_bloquesCatch)
        {
            // Placing the catches after the body inside the Try statement makes each
            // BeginCatchBlock run between BeginExceptionBlock and EndExceptionBlock.
            var cuerpo = p_cuerpo.Luego(p_bloquesCatch);
            return new Try(cuerpo);
        }
    }
}
