/*
 * Read-only code and description of a document type listed in a selection form.
 */
namespace Dalrazo.Rf
{
    public interface ITipoDocumentoFormularioSeleccion
    {
        string Codigo { get; }

        string Descripcion { get; }
    }
}
