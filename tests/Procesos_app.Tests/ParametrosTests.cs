/*
 * Tests the Pparametros page with bUnit in a context from App.Pagina. They find inputs by their
 * label text, switch tabs and press buttons, then check the database through App.Sql. Abrir
 * renders the page and returns it only once the loaded record shows in the form. The tests check
 * the parametros row with id 1, the estados_proc percentages and the alert dialog title.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Procesos_app.Pages.PParametros;
using Radzen;

namespace Procesos_app.Tests;

public class ParametrosTests : IDisposable
{
    private readonly App _app = new();

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// Returns the input of the first form-group or form-check whose label text equals the caption
    /// exactly, and First throws when none matches.
    /// </summary>
    private static IElement Campo(IRenderedComponent<Pparametros> pagina, string etiqueta) =>
        pagina.FindAll(".form-group, .form-check").First(g => g.QuerySelector("label")!.TextContent == etiqueta).QuerySelector("input")!;

    /// <summary>
    /// Matches on trimmed text, so whitespace around a button caption does not matter.
    /// </summary>
    private static void Pulsar(IRenderedComponent<Pparametros> pagina, string css, string texto) =>
        pagina.FindAll(css).First(b => b.TextContent.Trim() == texto).Click();

    private static IRenderedComponent<Pparametros> Abrir(BunitContext ctx)
    {
        var pagina = ctx.Render<Pparametros>();
        // WaitForAssertion retries until the seeded Secretaria value appears, so later edits are
        // made on the loaded record.
        pagina.WaitForAssertion(() => Assert.Equal("Secretaria de Transito", Campo(pagina, "Secretaria").GetAttribute("value")));
        return pagina;
    }

    [Fact]
    public void Changes_saved_on_each_tab_are_read_back()
    {
        using var ctx = _app.Pagina();
        App.Responder(ctx);
        var pagina = Abrir(ctx);

        Campo(pagina, "Ciudad").Change("Raltenor");
        Campo(pagina, "Valor Recibo").Change("1500.5");
        Campo(pagina, "Terminación Ley De Descuento").Change("2024-03-01");
        Pulsar(pagina, "button.nav-link", "Valor Adicional");
        // Tab content renders only after the click, and Campo throws until the field exists, so
        // this waits for the tab.
        pagina.WaitForAssertion(() => Campo(pagina, "Cobra Valor Adicional"));
        Campo(pagina, "Cobra Valor Adicional").Change(true);
        Pulsar(pagina, "button.nav-link", "Proceso contravencional");
        pagina.WaitForAssertion(() => Campo(pagina, "No Dias Pasar a Persuasivo"));
        Campo(pagina, "No Dias Pasar a Persuasivo").Change("45");
        Campo(pagina, "Resolución Manual").Change(true);
        // One save writes the fields from all three tabs, as the single row read below shows.
        Pulsar(pagina, "button", "Guardaar");

        // concat_ws joins the columns with '|', and PostgreSQL gives booleans as text "t", so both
        // checkboxes read true beside 1500.5 and 45.
        pagina.WaitForAssertion(() => Assert.Equal("Raltenor|1500.5|2024-03-01|t|45|t", App.Sql(
            "SELECT concat_ws('|',ciudad,vlr_recibo,fin_nueva_ley,cobra_adicional,dias_persuasivo,coactivo_man) FROM parametros WHERE id=1")));
        // A second render in the same context shows that the values come back from the database
        // and not from the first component.
        var otra = Abrir(ctx);
        Assert.Equal("Raltenor", Campo(otra, "Ciudad").GetAttribute("value"));
        Assert.Equal("2024-03-01", Campo(otra, "Terminación Ley De Descuento").GetAttribute("value"));
    }

    [Fact]
    public void Empty_secretaria_or_a_save_the_database_refuses_gives_an_alert_and_saves_nothing()
    {
        using var ctx = _app.Pagina();
        string alerta = null;
        // OnOpen gets the dialog title as its first argument, and the test keeps it to detect the
        // alert.
        ctx.Services.GetRequiredService<DialogService>().OnOpen += (titulo, _, _, _) => alerta = titulo;
        App.Responder(ctx);
        var pagina = Abrir(ctx);

        Campo(pagina, "Secretaria").Change("");
        Campo(pagina, "Ciudad").Change("Raltenor");
        Pulsar(pagina, "button", "Guardaar");

        pagina.WaitForAssertion(() => Assert.Equal("Alerta", alerta));
        // ciudad is unchanged, so the empty Secretaria stopped the save before any write.
        Assert.Equal("", App.Sql("SELECT ciudad FROM parametros WHERE id=1"));

        alerta = null;
        // The CHECK constraint makes the database refuse the save that would otherwise be valid,
        // and so exercises the failure path.
        App.Sql("ALTER TABLE parametros ADD CHECK (ciudad <> 'Raltenor')");
        Campo(pagina, "Secretaria").Change("Secretaria de Transito");
        Pulsar(pagina, "button", "Guardaar");

        // A refused database write raises the same "Alerta" title and leaves ciudad as it was.
        pagina.WaitForAssertion(() => Assert.Equal("Alerta", alerta));
        Assert.Equal("", App.Sql("SELECT ciudad FROM parametros WHERE id=1"));
    }

    [Fact]
    public void New_percentage_of_a_state_is_stored()
    {
        using var ctx = _app.Pagina();
        var pagina = Abrir(ctx);
        Pulsar(pagina, "button.nav-link", "Valor Adicional");
        // The Valor Adicional tab lists five states in the grid.
        pagina.WaitForAssertion(() => Assert.Equal(5, pagina.FindAll(".rz-data-row").Count));

        pagina.FindAll(".rz-data-row")[1].QuerySelector("button")!.Click();
        // The selector waits for the modal to be shown (style contains block), and its third input
        // holds the percentage.
        pagina.WaitForElements("#detalleModal[style*=block] input")[2].Change("12.5");
        Pulsar(pagina, "#detalleModal button", "Actualizar");

        // Only state 2 has a non-zero percentage afterwards, so the update changed just that row.
        pagina.WaitForAssertion(() => Assert.Equal("2:12.5", App.Sql("SELECT string_agg(id||':'||porc, ',') FROM estados_proc WHERE porc<>0")));
    }
}
