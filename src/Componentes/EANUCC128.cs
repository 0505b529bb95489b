/*
 * Turns a barcode label string made of application-identifier fields, where the \x1D group
 * separator ends a variable-length field, into a list of codes and typed values. The static
 * constructor builds one anchored regular expression from two descriptor tables, fixed-length and
 * variable-length codes, and a dictionary from code to conversion function. ObtenerIdentificadores
 * matches a label against that expression and turns every named group that captured into an
 * IdentificadorAplicacion, running its text through that code's converter. It returns null when
 * the label does not match. The extension methods in UtilidadesIdentificadorAplicacion then look
 * entries up by code in that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Dalrazo.Rf.Componentes
{
    public class EANUCC128
    {
        /// <summary>
        /// Built once in the static constructor, with one alternative per code and layout, repeated
        /// by the outer + so a label may hold any number of fields in any order. Each alternative
        /// names its value group IA followed by the code, which is how ObtenerIdentificadores maps
        /// captures back to codes.
        /// </summary>
        private static readonly Regex FormatoNormaEANUCC128;
        /// <summary>
        /// Maps each code, without the IA prefix, to the function that turns the captured text into
        /// the stored value: the text itself, a DateTime for 11, 12, 13, 15 and 17, or an int for
        /// 37.
        /// </summary>
        private static readonly IDictionary<string, Func<string, Object>> Conversores;

        /// <summary>
        /// Runs once before first use; if it throws, for example because ToDictionary meets a code
        /// listed twice across both tables, the type becomes unusable for the rest of the process.
        /// </summary>
        static EANUCC128()
        {
            // Codes whose values always have the exact length set by their rule, so they are
            // matched with no \x1D after them.
            var descriptoresCamposFijos = new[] {
                new { IA = "00", Regla="[0-9]{18}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "01", Regla="[0-9]{14}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "02", Regla="[0-9]{14}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "11", Regla="[0-9]{6}",  Conversor=new Func<string, Object>(s=>ConvertirAFecha(s)) },
                new { IA = "12", Regla="[0-9]{6}",  Conversor=new Func<string, Object>(s=>ConvertirAFecha(s)) },
                new { IA = "13", Regla="[0-9]{6}",  Conversor=new Func<string, Object>(s=>ConvertirAFecha(s)) },
                new { IA = "15", Regla="[0-9]{6}",  Conversor=new Func<string, Object>(s=>ConvertirAFecha(s)) },
                new { IA = "17", Regla="[0-9]{6}",  Conversor=new Func<string, Object>(s=>ConvertirAFecha(s)) },
                new { IA = "20", Regla="[0-9]{2}",  Conversor=new Func<string, Object>(s=>s) },
                new { IA = "402", Regla="[0-9]{17}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "410", Regla="[0-9]{13}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "411", Regla="[0-9]{13}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "412", Regla="[0-9]{13}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "413", Regla="[0-9]{13}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "414", Regla="[0-9]{13}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "415", Regla="[0-9]{13}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "422", Regla="[0-9]{3}",  Conversor=new Func<string, Object>(s=>s) },
                new { IA = "424", Regla="[0-9]{3}",  Conversor=new Func<string, Object>(s=>s) },
                new { IA = "425", Regla="[0-9]{3}",  Conversor=new Func<string, Object>(s=>s) },
                new { IA = "426", Regla="[0-9]{3}",  Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7001", Regla="[0-9]{13}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8001", Regla="[0-9]{14}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8005", Regla="[0-9]{6}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8006", Regla="[0-9]{14}[0-9]{2}[0-9]{2}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8018", Regla="[0-9]{18}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8100", Regla="[0-9]{1}[0-9]{5}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8101", Regla="[0-9]{1}[0-9]{5}[0-9]{4}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8102", Regla="[0-9]{1}[0-9]{1}", Conversor=new Func<string, Object>(s=>s) }
            };

            // Identifiers whose values vary in length. In a label they end with \x1D unless they
            // come last, so a "." in their rules matches any character but \x1D. Code 37 becomes
            // an int; eight digits at most always fits in Int32.
            var descriptoresCamposVariables = new[] {
                new { IA = "10", Regla=".{1,20}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "21", Regla=".{1,20}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "22", Regla=".{1,29}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "240", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "241", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "250", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "251", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "37", Regla="[0-9]{1,8}", Conversor=new Func<string, Object>(s=>int.Parse(s)) },
                new { IA = "3900", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3901", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3902", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3903", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3904", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3905", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3906", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3907", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3908", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3909", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3910", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3911", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3912", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3913", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3914", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3915", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3916", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3917", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3918", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3919", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3920", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3921", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3922", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3923", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3924", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3925", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3926", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3927", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3928", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3929", Regla="[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3930", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3931", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3932", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3933", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3934", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3935", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3936", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3937", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3938", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "3939", Regla="[0-9]{3}[0-9]{1,15}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "400", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "401", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "403", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "420", Regla="[0-9]{1,20}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "421", Regla="[0-9]{3}.{1,9}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "423", Regla="[0-9]{3}[0-9]{1,12}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7002", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7030", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7031", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7032", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7033", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7034", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7035", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7036", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7037", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7038", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "7039", Regla="[0-9]{3}.{1,27}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8002", Regla="[0-9]{1,20}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8003", Regla="[0-9]{14}.{1,16}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8004", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8007", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8008", Regla="[0-9]{8}[0-9]{1,4}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "8020", Regla=".{1,25}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "90", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "91", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "92", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "93", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "94", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "95", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "96", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "97", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "98", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) },
                new { IA = "99", Regla=".{1,30}", Conversor=new Func<string, Object>(s=>s) }
            };

            // Each fixed descriptor yields text such as (01(?<IA01>[0-9]{14})). Variable codes
            // appear twice, first with a trailing \x1D and then without one, and every . is turned
            // into [^\x1D] so a value cannot swallow the separator. The optional \x1D after ^
            // allows a leading separator, and ^ with $ makes the whole label consist of fields, so
            // any unknown code or stray character fails the match. A rule cannot use an escaped
            // literal dot, since Replace rewrites that dot too.
            string formato = string.Format(
                "^\x1D?({0})+$",
                descriptoresCamposFijos
                .Select(p_descriptor => string.Format("({0}(?<IA{0}>{1}))", p_descriptor.IA, p_descriptor.Regla))
                .Concat(descriptoresCamposVariables.Select(p_descriptor => string.Format("({0}(?<IA{0}>{1})\x1D)", p_descriptor.IA, p_descriptor.Regla.Replace(".", "[^\x1D]"))))
                .Concat(descriptoresCamposVariables.Select(p_descriptor => string.Format("({0}(?<IA{0}>{1}))", p_descriptor.IA, p_descriptor.Regla.Replace(".", "[^\x1D]"))))
                .Aggregate((a,b)=>a+"|"+b));

            FormatoNormaEANUCC128 = new Regex(formato);
            // Both tables share one dictionary keyed by code; variable codes, though present in
            // two alternatives, get one entry.
            Conversores = descriptoresCamposFijos.Concat(descriptoresCamposVariables).ToDictionary(p_descriptor => p_descriptor.IA, p_descriptor => p_descriptor.Conversor);

        }

        /// <summary>
        /// A null label throws ArgumentNullException from Regex.Match. Example: "0107791234567890"
        /// + "10LOTE1\x1D3712" gives 01 = "07791234567890", then 10 = "LOTE1" ended by \x1D, then
        /// 37 = 12 as an int, the last field needing no separator.
        /// </summary>
        public static IdentificadorAplicacion[] ObtenerIdentificadores(String etiqueta)
        {
            Match coincidencia = FormatoNormaEANUCC128.Match(etiqueta);
            // A failed Match has no captures, so this is the test for success.
            if (coincidencia.Captures.Count > 0)
            {
                // GetGroupNames also lists numbered groups, which the IA prefix filter drops, and
                // groups for codes absent from the label have no captures and are skipped. If a
                // code occurs twice in one label, Group.Value holds only the last occurrence. The
                // array follows the order of the regex's group names, not the order of fields in
                // the label. A converter exception, such as an invalid date, propagates to the
                // caller.
                IdentificadorAplicacion[] ias =
                    FormatoNormaEANUCC128.GetGroupNames()
                    .Where(nombre => nombre.StartsWith("IA"))
                    .Select(nombre => new { Nombre = nombre.Substring(2), Grupo = coincidencia.Groups[nombre] })
                    .Where(p => p.Grupo.Captures.Count > 0)
                    .Select(p => new IdentificadorAplicacion(p.Nombre, Conversores[p.Nombre](p.Grupo.Value)))
                    .ToArray();

                // Aggregate without a seed would throw on an empty array, but a successful match
                // captures at least one IA group, so ias has at least one entry here.
                Trace.WriteLine(
                    string.Format("Etiqueta: {0}, Identificadores: {1}",
                        etiqueta,
                        ias.Select(ia => string.Format("{0} - {1}", ia.Clave, ia.Valor)).Aggregate((a, b) => a + ", " + b)));

                return ias;
            }
            else
            {
                // Callers must check for null before using the extension methods below, whose LINQ
                // calls throw on a null array.
                return null;
            }
        }

        /// <summary>
        /// Reads a six-digit value as two-digit groups in the order year, month, day; the year is
        /// taken in this century. Day 00 stands for the last day of the month. A month or day out
        /// of range, such as month 13 or 00, throws ArgumentOutOfRangeException.
        /// </summary>
        private static DateTime ConvertirAFecha(string s)
        {
            // Two digits map only to years 2000 through 2099; for s = "240200" this gives 2024,
            // month 2 and day 0.
            int años = 2000 + int.Parse(s.Substring(0, 2));
            int meses = int.Parse(s.Substring(2, 2));
            int dias = int.Parse(s.Substring(4, 2));
            //Sin día, el último del mes
            if (dias == 0) dias = DateTime.DaysInMonth(años, meses);
            DateTime fecha = new DateTime(años, meses, dias);
            return fecha;
        }
    }

    /// <summary>
    /// The debugger shows each entry as code and value, such as 37: 12.
    /// </summary>
    [DebuggerDisplay("{Clave}: {Valor}")]
    public class IdentificadorAplicacion
    {
        /// <summary>
        /// Application identifier code without the IA prefix, such as "01" or "3902".
        /// </summary>
        public string Clave { get; private set; }
        /// <summary>
        /// A string for most codes, a DateTime for the date codes and an int for 37; set only by
        /// the constructor since both setters are private.
        /// </summary>
        public Object Valor { get; private set; }

        public IdentificadorAplicacion(string clave, Object valor)
        {
            this.Clave = clave;
            this.Valor = valor;
        }
    }

    /// <summary>
    /// Lookups by code over an array from ObtenerIdentificadores, which holds each code at most
    /// once; on an array with a repeated code SingleOrDefault throws InvalidOperationException.
    /// </summary>
    public static class UtilidadesIdentificadorAplicacion
    {
        public static IdentificadorAplicacion Obtener(this IdentificadorAplicacion[] identificadores, string clave)
        {
            IdentificadorAplicacion ia = identificadores.SingleOrDefault(i => i.Clave == clave);
            return ia;
        }

        /// <summary>
        /// For arrays from ObtenerIdentificadores a null result means the code is absent, since
        /// each converter returns a non-null object for a matched value.
        /// </summary>
        public static Object ObtenerValor(this IdentificadorAplicacion[] identificadores, string clave)
        {
            IdentificadorAplicacion ia = identificadores.SingleOrDefault(i=>i.Clave==clave);
            if(ia==null)
                return null;

            return ia.Valor;
        }

        /// <summary>
        /// A missing code gives default(T), such as 0 for int, which looks the same as a value of 0
        /// that was read; Leido tells the two apart.
        /// </summary>
        public static T ObtenerValor<T>(this IdentificadorAplicacion[] identificadores, string clave)
        {
            IdentificadorAplicacion ia = identificadores.SingleOrDefault(i=>i.Clave==clave);
            if(ia==null)
                return default(T);

            // The stored value must convert to T: ObtenerValor<long>(ids, "37") widens the int,
            // while ObtenerValor<int>(ids, "01") on a 14-digit string throws OverflowException and
            // ObtenerValor<DateTime>(ids, "10") on text like "LOTE1" throws FormatException.
            T valor = (T)Convert.ChangeType(ia.Valor, typeof(T));
            return valor;
        }

        /// <summary>
        /// True when the code was captured, whatever its value; unlike the lookups above, a
        /// repeated code does not make it throw.
        /// </summary>
        public static Boolean Leido(this IdentificadorAplicacion[] identificadores, string clave)
        {
            return identificadores.Any(i=>i.Clave==clave);

        }
    }
}
