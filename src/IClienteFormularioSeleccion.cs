/*
 * Read-only numeric code and name of a client listed in a selection form.
 */
namespace Dalrazo.Rf
{
    public interface IClienteFormularioSeleccion
    {
        int Codigo { get; }

        string Nombre { get; }
    }
}
