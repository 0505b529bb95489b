/*
 * Three message priorities; Normal is zero, so it is the default value.
 */
namespace Dalrazo.Rf.Componentes.Email
{
    public enum PrioridadMensaje { Normal, Baja, Alta }
}
