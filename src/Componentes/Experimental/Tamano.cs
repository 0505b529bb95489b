/*
 * Three sizing modes; Automatico is zero, so it is the default value.
 */
namespace Dalrazo.Rf.Componentes.Experimental
{
	public enum Tamano { Automatico, Fijo, Porcentual }
}
