/*
 * Holds the startup settings taken from the connection arguments (screen mode, target resolution,
 * font adjustment) and finds and loads module assemblies from a list of search folders. Assigning
 * Argumentos parses its "pantalla" and "ajustar" entries into Pantalla, Resolucion and
 * AjustarFuente. Loading runs BuscarFichero to get a full path, then ObtenerTipos to load that
 * assembly and list its types; CargarTipo, CargarModulo and CargarModulo2 then create an instance
 * of the first matching type. Rutas must be set before loading if modules live outside the
 * executing assembly's folder.
 */
using Dalrazo.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Dalrazo.Rf
{
    /// <summary>
    /// Utilidades para el entorno.
    /// </summary>
    public static class Entorno
    {
        private static ArgumentosOracle argumentos;

        /// <summary>
        /// Argumentos de conexión Oracle.
        /// </summary>
        public static ArgumentosOracle Argumentos
        {
            get
            {
                return Entorno.argumentos;
            }

            set
            {
                Entorno.argumentos = value;
                if (Entorno.argumentos == null) return;
                // When "pantalla" is empty, Pantalla and Resolucion keep whatever values they
                // already had; only AjustarFuente below is always reassigned.
                if (!string.IsNullOrEmpty(Entorno.argumentos["pantalla"]))
                {
                    Pantalla = Entorno.argumentos["pantalla"];
                    if (string.Equals(Pantalla, "maximizado", StringComparison.InvariantCultureIgnoreCase)) Resolucion = null;
                    else
                    {
                        // Expects the form width*height: "1024*768" splits into {"1024", "768"}
                        // and gives Size(1024, 768). "1024x768" yields one part and "a*768" fails
                        // to parse, so both leave Resolucion null.
                        string[] partes = Pantalla.Split(new char[] { '*' });
                        if (partes.Length == 2)
                        {
                            int width, height;
                            if ((Int32.TryParse(partes[0], out width)) && (Int32.TryParse(partes[1], out height)))
                                Resolucion = new Size(width, height);
                            else Resolucion = null;
                        }
                        else
                            Resolucion = null;
                    }
                }
                // True only when "ajustar" is "si" in any letter case; any other or empty value
                // sets false.
                AjustarFuente = (!string.IsNullOrEmpty(Entorno.argumentos["ajustar"])) && (Entorno.argumentos["ajustar"].Equals("si", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Resolución a la que cambiar (de la forma <c>1024*768</c>).
        /// </summary>
        public static string Pantalla { get; set; }

        /// <summary>
        /// Resolución a la que cambiar.
        /// </summary>
        public static Size? Resolucion { get; set; }

        /// <summary>
        /// Si se deben ajustar los controles a la altura de letra predeterminada.
        /// </summary>
        public static bool AjustarFuente { get; set; }

        /// <summary>
        /// Muestra o habilita la maximización de la pantalla.
        /// </summary>
        public static bool MaximizarPantalla
        {
            get
            {
                // Derived from Pantalla rather than stored, so assigning Argumentos with
                // "pantalla" = "maximizado" also turns this on.
                return string.Equals(Entorno.Pantalla, "maximizado", StringComparison.OrdinalIgnoreCase);
            }
            set
            {
                // Setting false clears Pantalla but leaves Resolucion unchanged.
                if (value) Entorno.Pantalla = "maximizado";
                else Entorno.Pantalla = null;
            }
        }

        private static string[] rutas;

        /// <summary>
        /// Rutas dónde buscar los ensamblados de los módulos.
        /// </summary>
        public static string[] Rutas
        {
            get
            {
                return rutas;
            }
            set
            {
                rutas = value;
            }
        }

        /// <summary>
        /// Busca el módulo solicitado.
        /// </summary>
        /// <param name="p_nombre"></param>
        /// <returns></returns>
        public static IModulo CargarModulo(string p_nombre)
        {
            return CargarTipo<IModulo>(p_nombre);
        }

        /// <summary>
        /// Carga un módulo 2.
        /// </summary>
        /// <param name="p_nombre"></param>
        /// <returns></returns>
        public static object CargarModulo2(string p_nombre)
        {
            var tipos = ObtenerTipos(p_nombre);
            // Matching is by the interface's simple name, taking the first type in GetTypes order
            // that has IModulo or IModulo2; returns null when none matches.
            object r =
                tipos.Where(p_tipo => p_tipo.GetInterface(typeof(IModulo).Name) != null || p_tipo.GetInterface(typeof(IModulo2).Name) != null)
                .Select(p_tipo => p_tipo.Assembly.CreateInstance(p_tipo.FullName)).FirstOrDefault();
            return r;
        }

        /// <summary>
        /// Obtiene los tipos del ensamblado pedido.
        /// </summary>
        /// <param name="p_nombre"></param>
        /// <returns></returns>
        private static IEnumerable<Type> ObtenerTipos(string p_nombre)
        {
            // BuscarFichero throws when the file is in none of the search folders, so a missing
            // module surfaces as that exception.
            string ruta = BuscarFichero(p_nombre);
            Trace.WriteLine(string.Format("Cargando ensamblado {0} desde \"{1}\"", p_nombre, ruta));
            if (string.IsNullOrEmpty(ruta)) throw new Exception(string.Format(Componentes.IU.ErrorCargaModulo, p_nombre));
            Trace.WriteLine(string.Format("Archivo \"{0}\" modificado el {1}", p_nombre, File.GetLastWriteTime(ruta)));

            // LoadFrom loads from the exact path found, so the first folder in Rutas that holds
            // the file decides which copy is used.
            Assembly assembly = Assembly.LoadFrom(ruta);
            Trace.WriteLine(string.Format("Ensamblado \"{0}\" cargado desde \"{1}\"", assembly.FullName, assembly.Location));
            Trace.WriteLine(string.Format("Ensamblados referenciados por \"{0}\":", p_nombre));
            Trace.WriteLine(assembly.GetReferencedAssemblies().OrderBy(a => a.FullName).Select(a => "    " + a.FullName).Aggregate((a, b) => a + Environment.NewLine + b));

            Trace.WriteLine("Tipos exportados del ensamblado:");
            var exportedTypes = assembly.GetExportedTypes();
            var exported = new string[exportedTypes.Length];
            for (int i = 0; i < exportedTypes.Length; i++)
            {
                exported[i] = exportedTypes[i].FullName;
                Trace.WriteLine(string.Format("    {0}", exported[i]));
            }
            // The exported list above is only traced; callers receive all types from GetTypes,
            // non-public ones included.
            Type[] tipos = assembly.GetTypes();
            return tipos;
        }

        public static T CargarTipo<T>(string p_nombre) where T : class
        {
            var tipos = ObtenerTipos(p_nombre);
            foreach (Type tipo in tipos)
            {
                // The first type, in GetTypes order, with an interface of the same simple name as
                // T is instantiated through its parameterless constructor; the "as" cast gives
                // null if that instance is not really a T.
                if (tipo.GetInterface(typeof(T).Name) != null)
                {
                    T o = tipo.Assembly.CreateInstance(tipo.FullName) as T;
                    return o;
                }
            }
            // No type with the interface gives null rather than an exception.
            return null;
        }

        /// <summary>
        /// Busca un fichero en las rutas establecidas.
        /// </summary>
        /// <param name="nombre">Nombre del fichero</param>
        /// <returns>Ruta completa del fichero</returns>
        public static string BuscarFichero(string nombre)
        {
            string[] rutas = Entorno.Rutas;
            // Without Rutas, only the folder of the executing assembly is searched.
            if (rutas == null) rutas = new string[] { Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) };
            foreach (var ruta in rutas)
            {
                // Folders are tried in array order and the first existing file wins.
                string complete = Path.Combine(ruta, nombre);
                Trace.WriteLine(string.Format("Buscando en \"{0}\"", ruta));
                if (File.Exists(complete))
                {
                    Trace.WriteLine(string.Format("Fichero \"{0}\" encontrado en \"{1}\"", nombre, ruta));
                    return complete;
                }
            }
            Trace.WriteLine(string.Format("No se encontró \"{0}\"", nombre));
            var todasLasRutas = string.Join(";", rutas);
            // The error lists every searched folder joined with ';'.
            throw new Exception(string.Format(Componentes.IU.ErrorFicheroNoEncontrado, nombre, todasLasRutas));
        }
    }
}
