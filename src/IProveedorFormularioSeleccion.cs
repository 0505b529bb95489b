/*
 * Read-only numeric code and name of a supplier listed in a selection form.
 */
namespace Dalrazo.Rf
{
    public interface IProveedorFormularioSeleccion
    {
        int Codigo { get; }

        string Nombre { get; }
    }
}
