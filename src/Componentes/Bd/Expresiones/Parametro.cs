/*
 * Describes a parameter of a generated method and emits the IL that reads it, writes through it or
 * takes its address. Direccion tells how the argument is passed: an input argument holds the value
 * itself, while an out or in-out argument holds an address. Establecer stores through that address
 * with the opcode that copiaValor picks by the parameter type. ParametroTransaccion stands for an
 * IDbTransaction read from argument 0.
 */
using System;
using System.Data;
using System.Reflection.Emit;

namespace Dalrazo.Rf.Componentes.Bd.Expresiones
{
    /// <summary>
    /// Flags: Entrada | Salida (0x3) marks an in-out parameter.
    /// </summary>
    [Flags]
    internal enum Direccion
    {
        Entrada = 0x1,
        Salida = 0x2
    }

    internal class Parametro : IParametro, IAsignable, IDecorable
    {
        public int Posicion { get; private set;  }
        public string Nombre { get; private set;  }
        public Direccion Direccion { get; private set; }
        public Type Tipo { get; private set; }
        /// <summary>
        /// These checks use exact equality, so exactly one of them is true for each direction. For
        /// 0x3 only DeEntradaSalida is true, and for 0x1 only DeEntrada is true.
        /// </summary>
        public bool DeEntrada { get { return Direccion == Direccion.Entrada; } }
        public bool DeSalida { get { return Direccion == Direccion.Salida; } }
        public bool DeEntradaSalida { get { return Direccion == (Direccion.Entrada | Direccion.Salida); } }

        /// <summary>
        /// Maps a parameter type to the emitter of the indirect store that writes a value of that
        /// type through an address. Unsigned types reuse the signed stind opcodes of the same size,
        /// because the store copies bits. Decimal, DateTime and each nullable type use stobj with
        /// the type token. If a type is missing here, the indexer in Establecer throws
        /// KeyNotFoundException while the code is being generated.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Type, Action<ILGenerator>> copiaValor = new System.Collections.Generic.Dictionary<Type, Action<ILGenerator>>()
        {
            // bool
            {
                typeof(System.Boolean), (codigo) => codigo.Emit(OpCodes.Stind_I1)
            },

            // números
            {
                typeof(System.Int16), (codigo) => codigo.Emit(OpCodes.Stind_I2)
            },
            {
                typeof(System.Int32), (codigo) => codigo.Emit(OpCodes.Stind_I4)
            },
            {
                typeof(System.Int64), (codigo) => codigo.Emit(OpCodes.Stind_I8)
            },
            {
                typeof(System.Double), (codigo) => codigo.Emit(OpCodes.Stind_R8)
            },
            {
                typeof(System.Single), (codigo) => codigo.Emit(OpCodes.Stind_R4)
            },
            // numeros sin signo
            {
                typeof(System.UInt16), (codigo) => codigo.Emit(OpCodes.Stind_I2)
            },
            {
                typeof(System.UInt32), (codigo) => codigo.Emit(OpCodes.Stind_I4)
            },
            {
                typeof(System.UInt64), (codigo) => codigo.Emit(OpCodes.Stind_I8)
            },
            {
                typeof(System.Decimal), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(System.Decimal))
            },

            // fechas y horas
            {
                typeof(System.DateTime), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(System.DateTime))
            },

            // Cadenas
            {
                typeof(System.String), (codigo) => codigo.Emit(OpCodes.Stind_Ref)
            },

            // nullable
            {
                typeof(Nullable<System.Boolean>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.Boolean>)) 
            },

            // números nullable
            {
                typeof(Nullable<System.Int16>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.Int16>)) 
            },
            {
                typeof(Nullable<System.Int32>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.Int32>)) 
            },
            {
                typeof(Nullable<System.Int64>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.Int64>)) 
            },
            {
                typeof(Nullable<System.Double>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.Double>)) 
            },
            {
                typeof(Nullable<System.Single>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.Single>)) 
            },
            // números sin signo nullable
            {
                typeof(Nullable<System.UInt16>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.UInt16>)) 
            },
            {
                typeof(Nullable<System.UInt32>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.UInt32>)) 
            },
            {
                typeof(Nullable<System.UInt64>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.UInt64>))
            },
            {
                typeof(Nullable<System.Decimal>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.Decimal>))
            },
            {
                typeof(Nullable<System.DateTime>), (codigo) => codigo.Emit(OpCodes.Stobj, typeof(Nullable<System.DateTime>))
            },
        };

        /// <summary>
        /// Attribute source that ObtenerAtributo forwards to.
        /// </summary>
        private IDecorable atributos;

        /// <summary>
        /// p_posicion is the IL argument index used by ldarg and ldarga.
        /// </summary>
        public Parametro(int p_posicion, string p_nombre, Type p_tipo, Direccion p_direccion, IDecorable p_atributos)
        {
            this.Posicion = p_posicion;
            this.Nombre = p_nombre;
            this.Tipo = p_tipo;
            this.Direccion = p_direccion;
            this.atributos = p_atributos;
        }

        public void Obtener(ILGenerator p_codigo)
        {
            // Pushes the argument itself: the value for an input parameter, and the address
            // otherwise.
            p_codigo.Emit(OpCodes.Ldarg, this.Posicion);
            // An out or ref argument holds the address, so its value is read through it.
            if (!this.DeEntrada) p_codigo.Emit(OpCodes.Ldobj, this.Tipo);
        }

        /// <summary>
        /// The indirect store takes the address beneath the value, so the argument is pushed before
        /// the value expression emits its code. For an out int this gives: ldarg, value, stind.i4.
        /// </summary>
        public void Establecer(IExpresion p_valor, ILGenerator p_codigo)
        {
            p_codigo.Emit(OpCodes.Ldarg, this.Posicion);
            p_valor.Obtener(p_codigo);
            copiaValor[this.Tipo](p_codigo);
        }

        /// <summary>
        /// Forwards to the IDecorable given at construction.
        /// </summary>
        public T ObtenerAtributo<T>()
        {
            return this.atributos.ObtenerAtributo<T>();
        }

        public void ObtenerDireccion(ILGenerator p_codigo)
        {
            // For an out or in-out parameter the argument value itself is the address, as in
            // Establecer, where it is the target of the indirect store. An input parameter gets the
            // address of the argument slot through ldarga.
            if (!this.DeEntrada) p_codigo.Emit(OpCodes.Ldarg, this.Posicion); else p_codigo.Emit(OpCodes.Ldarga, this.Posicion);
        }
    }

    /// <summary>
    /// Expression for the IDbTransaction taken from argument 0. Its value load is ldarg 0.
    /// </summary>
    internal class ParametroTransaccion : IParametro
    {
        public int Posicion { get { throw new NotImplementedException(); } }

        public string Nombre { get { throw new NotImplementedException(); } }

        public Type Tipo { get { return typeof(System.Data.IDbTransaction); } }

        public Direccion Direccion { get { throw new NotImplementedException(); } }

        public bool DeEntrada { get { throw new NotImplementedException(); } }

        public bool DeEntradaSalida { get { throw new NotImplementedException(); } }

        public bool DeSalida { get { throw new NotImplementedException(); } }

        public void Obtener(ILGenerator p_codigo)
        {
            p_codigo.Emit(OpCodes.Ldarg, 0);
        }

        public void ObtenerDireccion(ILGenerator p_codigo)
        {
            throw new NotImplementedException();
        }
    }
}
