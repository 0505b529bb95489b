/*
 * Collects the members of one emitted type and builds it. The TypeBuilder is defined at
 * construction, and Insertar queues constructors, properties and methods. Generar emits them in
 * that order, then creates the type and passes the created Type to the optional callback. Modulo
 * creates these objects and calls Generar on each.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Dalrazo.Rf.Componentes.Bd.Sentencias;
 
namespace Dalrazo.Rf.Componentes.Bd
{
    internal class Tipo
    {
        public TypeBuilder builder;
        private Modulo modulo;
        private string nombre;
        private TypeAttributes atributos;
        private System.Type padre;
        private Type[] interfaces;
        private List<Campo> campos;
        private List<Constructor> constructores;
        private List<Propiedad> propiedades;
        private List<IMetodo> metodos;
        private Action<Type> callback;
 
        public Tipo(Modulo p_modulo, string p_nombre, TypeAttributes p_atributos, Type p_padre, Type[] p_interfaces, Action<Type> p_callback)
        {
            // DefineType runs immediately, so the builder exists before any member is added.
            builder = p_modulo.builder.DefineType(p_nombre, p_atributos, p_padre, p_interfaces);
            modulo = p_modulo;
            nombre = p_nombre;
            atributos = p_atributos;
            padre = p_padre;
            interfaces = p_interfaces;
            campos = new List<Campo>();
            constructores = new List<Constructor>();
            propiedades = new List<Propiedad>();
            metodos = new List<IMetodo>();
            callback = p_callback;
        }
 
        public Campo DefinirCampo(string p_nombre, System.Type p_tipoCampo, FieldAttributes p_atributos)
        {
            var respuesta = new Campo(this, p_nombre, p_tipoCampo, p_atributos);
            campos.Add(respuesta);
            return respuesta;
        }
 
        public void Generar()
        {
            foreach (var constructor in constructores)
                constructor.Generar(builder);
            foreach (var propiedad in propiedades)
                propiedad.Generar(builder);
            foreach (var metodo in metodos)
                metodo.Generar(builder);
            // CreateType comes last because a TypeBuilder cannot take new members once the type is
            // created; the callback sees only the finished Type.
            if (callback == null)
                builder.CreateType();
            else
                callback(builder.CreateType());
        }
 
 
        public void Insertar(Constructor p_constructor)
        {
            constructores.Add(p_constructor);
        }
 
        public void Insertar(Propiedad p_propiedad)
        {
            propiedades.Add(p_propiedad);
        }
 
        public void Insertar(IEnumerable<Propiedad> p_propiedades)
        {
            propiedades.AddRange(p_propiedades);
        }
 
        /// <summary>
        /// A property's getter is generated by its Propiedad, not through this list.
        /// </summary>
        public void Insertar(IMetodo p_metodo)
        {
            metodos.Add(p_metodo);
        }
    }
}
