/*
 * Drives the Pinfractores page on one seeded offender, document 1010, through its grid and its
 * modal form. Campo fills the nth input of the modal that is currently shown. Index 5 is the
 * address field edited through Editar, and indexes 0 to 2 are document number, name and surname
 * when adding an offender. Tests cover adding, editing as administrator, and a refused edit
 * without UpdatePolicy.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Procesos_app.Pages.PInfractores;
using Radzen;

namespace Procesos_app.Tests;

public class InfractoresTests : IDisposable
{
    private readonly App _app = new();

    public InfractoresTests() =>
        App.Sql("INSERT INTO infractores(tipo_ident,cedula,nombre,apellidos,direccion) VALUES (1,'1010','Luis','Gomez','Calle 1')");

    public void Dispose() => _app.Dispose();

    private static string[] Filas(IRenderedComponent<Pinfractores> pagina) =>
        pagina.FindAll(".rz-data-row").Select(f => f.TextContent).ToArray();

    private static void Pulsar(IRenderedComponent<Pinfractores> pagina, string css, string texto) =>
        pagina.FindAll(css).First(b => b.TextContent.Trim() == texto).Click();

    /// <summary>
    /// [style*=block] matches only the modal while it is displayed, so the wait ends once the form
    /// is open.
    /// </summary>
    private static void Campo(IRenderedComponent<Pinfractores> pagina, int n, string valor) =>
        pagina.WaitForElements("#detalleModal[style*=block] input")[n].Change(valor);

    private static IRenderedComponent<Pinfractores> Abrir(BunitContext ctx)
    {
        var pagina = ctx.Render<Pinfractores>();
        // Waits for the seeded offender, so actions do not run on an empty grid.
        pagina.WaitForAssertion(() => Assert.Contains(Filas(pagina), f => f.Contains("1010")));
        return pagina;
    }

    private static void Editar(IRenderedComponent<Pinfractores> pagina, string direccion)
    {
        Pulsar(pagina, ".rz-data-row button", "Editar");
        Campo(pagina, 5, direccion);
        Pulsar(pagina, "#detalleModal button", "Actualizar");
    }

    [Fact]
    public void Offender_added_through_the_form_is_found_by_searching_its_typed_document()
    {
        using var ctx = _app.Pagina();
        var pagina = Abrir(ctx);

        // The add button's text is the icon name "add".
        Pulsar(pagina, "button.rz-button", "add");
        pagina.WaitForElement("#detalleModal[style*=block] select").Change("4");
        Campo(pagina, 0, "900123");
        Campo(pagina, 1, "Ana");
        Campo(pagina, 2, "Perez");
        Pulsar(pagina, "#detalleModal button", "Agregar");
        // A partial number, 9001, is expected to find the new offender as the only row.
        pagina.Find("#buscarnit").Change("9001");
        pagina.Find(".input-group-append button").Click();

        pagina.WaitForAssertion(() => Assert.Contains("900123", Assert.Single(Filas(pagina))));
        // Document type 4, picked in the form's select, is stored as an integer.
        Assert.Equal(4, App.Sql("SELECT tipo_ident FROM infractores WHERE cedula='900123' AND nombre='Ana'"));
    }

    [Fact]
    public void Administrador_edit_is_stored()
    {
        using var ctx = _app.Pagina();
        var pagina = Abrir(ctx);

        Editar(pagina, "Carrera 9");

        pagina.WaitForAssertion(() => Assert.Equal("Carrera 9", App.Sql("SELECT direccion FROM infractores WHERE cedula='1010'")));
    }

    [Fact]
    public void Edit_without_UpdatePolicy_is_refused_with_an_alert_and_nothing_changes()
    {
        using var ctx = _app.Pagina("1");
        // Records the title of the last dialog that was opened.
        string alerta = null;
        ctx.Services.GetRequiredService<DialogService>().OnOpen += (titulo, _, _, _) => alerta = titulo;
        App.Responder(ctx);
        var pagina = Abrir(ctx);
        // Without UpdatePolicy the add button is not rendered, but the row's edit button still is.
        Assert.DoesNotContain(pagina.FindAll("button.rz-button"), b => b.TextContent.Trim() == "add");

        Editar(pagina, "Carrera 9");

        pagina.WaitForAssertion(() => Assert.Equal("Permisos Insuficientes", alerta));
        // The address keeps its seeded value.
        Assert.Equal("Calle 1", App.Sql("SELECT direccion FROM infractores WHERE cedula='1010'"));
    }
}
