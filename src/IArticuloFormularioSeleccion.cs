/*
 * Read-only code and description of an article listed in a selection form.
 */
namespace Dalrazo.Rf
{
    public interface IArticuloFormularioSeleccion
    {
        string Codigo { get; }

        string Descripcion { get; }
    }
}
