/*
 * Emits a property that has only a getter, and takes its type and index parameters from the
 * getter's definition.
 */
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Sentencias;
 
namespace Dalrazo.Rf.Componentes.Bd
{
    internal class Propiedad
    {
        private string nombre;
        private PropertyAttributes atributos;
        private IMetodo metodoGet;
 
        public Propiedad(string p_nombre, PropertyAttributes p_atributos, IMetodo p_metodoGet)
        {
            nombre = p_nombre;
            atributos = p_atributos;
            metodoGet = p_metodoGet;
        }
 
        public void Generar(TypeBuilder p_tipo)
        {
            // The getter's parameters become the property's index parameters; an empty list gives
            // a plain property.
            var parametros = metodoGet.Parametros.Select(p_parametro => p_parametro.Tipo).ToArray();
            var respuesta = p_tipo.DefineProperty(nombre, atributos, metodoGet.Resultado, parametros);
            var metodo = metodoGet.Generar(p_tipo);
            respuesta.SetGetMethod(metodo);
        }
    }
}
