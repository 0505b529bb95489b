/*
 * Wraps a dynamic module of an Ensamblado and collects the Tipo objects defined in it; Generar
 * generates them all in one pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Sentencias;
 
namespace Dalrazo.Rf.Componentes.Bd
{
    internal class Modulo
    {
        public ModuleBuilder builder;
        private Ensamblado ensamblado;
        private string nombre;
        private List<Tipo> tipos;
 
        public Modulo(Ensamblado p_ensamblado, string p_nombreFichero, string p_nombre)
        {
            // Without a file name the module lives only in memory; with one, it gets that file
            // name and symbol information is emitted.
            if (String.IsNullOrEmpty(p_nombreFichero))
                builder = p_ensamblado.builder.DefineDynamicModule(p_nombre);
            else
                builder = p_ensamblado.builder.DefineDynamicModule(p_nombre, p_nombreFichero, true);
            ensamblado = p_ensamblado;
            nombre = p_nombre;
            tipos = new List<Tipo>();
        }
 
 
        public Tipo DefinirTipo(string p_nombre, TypeAttributes p_atributos, Type p_padre, Type[] p_interfaces, Action<Type> p_callback)
        {
            var respuesta = new Tipo(this, p_nombre, p_atributos, p_padre, p_interfaces, p_callback);
            tipos.Add(respuesta);
            return respuesta;
        }
 
        public void Generar()
        {
            // Count is read again on every pass, so types added to the list while earlier ones
            // generate are reached too; a foreach would throw on the changed list.
            for (int indice = 0; indice < tipos.Count(); indice++)
            {
                var tipo = tipos[indice];
                tipo.Generar();
            }
        }
    }
}
