/*
 * Drives the Persuasivo and Pcoactivos pages through bunit against a freshly built test database
 * seeded with six fines, and then checks both the rendered grids and the persuasivos and procesos
 * tables. Each test picks a filter option in the page's select, fills the input that this option
 * enables, and clicks buttons found by their text. Dialogs are answered automatically by
 * App.Responder, or through a separately rendered RadzenDialog when the dialog's markup must be
 * used.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Procesos_app.Pages.PCoctivos;
using Procesos_app.Pages.PPersuasivos;

namespace Procesos_app.Tests;

/// <summary>Persuasive (/Persuasivos) and coercive (/Coactivospage) collection.</summary>
public class CobroTests : IDisposable
{
    private readonly App _app = new();

    public void Dispose() => _app.Dispose();

    // C1, C2 pending of 2023; C3 paid; C4 of 2024; C5 already noticed in batch 1 and C6 already in a proceso.
    private const string Multas = @"INSERT INTO infractores(tipo_ident,cedula,nombre,apellidos) VALUES (1,'111','Ana','Rojas');
        INSERT INTO comparendos(comparendo,fecha,cedula,tipo_id,infraccion,valor,estado) VALUES
        ('C1','2023-02-01','111',1,'C02',100,1),('C2','2023-06-01','111',1,'C02',100,1),('C3','2023-03-01','111',1,'C02',100,2),
        ('C4','2024-01-01','111',1,'C02',100,1),('C5','2023-04-01','111',1,'C02',100,1),('C6','2023-05-01','111',1,'C02',100,1);
        INSERT INTO persuasivos(comparendo,fecha,fecven,transaccion) VALUES ('C5','2024-01-01','2024-01-31',1);
        INSERT INTO procesos(comparendo,fecha_mdto,estado,resolucion,expediente) VALUES ('C6','2024-01-01',1,'1','1');";

    /// <summary>The button with that text, once the page shows it.</summary>
    private static IElement Boton<T>(IRenderedComponent<T> p, string texto) where T : Microsoft.AspNetCore.Components.IComponent
    {
        // The element is assigned inside the assertion, so it holds the button found on the retry
        // that passed.
        IElement boton = null;
        p.WaitForAssertion(() => Assert.NotNull(boton = p.FindAll("button").FirstOrDefault(b => b.TextContent.Trim() == texto)));
        return boton;
    }

    /// <summary>
    /// Each data row becomes its cell texts joined by '|'; passing ".modal-body" reads the popup's
    /// grid instead of the page's.
    /// </summary>
    private static string[] Filas<T>(IRenderedComponent<T> p, string grid = ".card-body") where T : Microsoft.AspNetCore.Components.IComponent =>
        p.FindAll(grid + " tr.rz-data-row").Select(f => string.Join("|", f.QuerySelectorAll("td").Select(c => c.TextContent.Trim()))).ToArray();

    [Fact]
    public void Pasar_a_Persuasivo_for_a_year_makes_one_batch_that_Consultar_lists()
    {
        App.Sql(Multas);
        using var ctx = _app.Pagina();
        App.Responder(ctx);
        var p = ctx.Render<Persuasivo>();

        // Option 2 enables a number input that takes the year.
        p.Find("select").Change("2");
        p.WaitForElement("input[type=number]:not([disabled])").Change("2023");
        Boton(p, "Pasar a Persuasivo").Click();

        // C3 is paid, C4 is from 2024 and C5 already had a notice, so the new batch 2 holds C1, C2
        // and C6; C6 is included even though it already has a proceso.
        p.WaitForAssertion(() => Assert.Equal("C1:2,C2:2,C5:1,C6:2",
            App.Sql("SELECT string_agg(comparendo||':'||transaccion,',' ORDER BY comparendo,transaccion) FROM persuasivos")));
        // count(*) is bigint, hence 3L. The test expects the schema's parametros row to put the
        // due date 30 days after today.
        Assert.Equal(3L, App.Sql("SELECT count(*) FROM persuasivos WHERE fecha=current_date AND fecven=current_date+30"));

        // Option 4 filters by transaction number.
        p.Find("select").Change("4");
        p.WaitForElement("input[type=text]:not([disabled])").Change("2");
        Boton(p, "Consultar").Click();

        p.WaitForAssertion(() => Assert.Equal(new[] { "C1", "C2", "C6" }, Filas(p).Select(f => f.Split('|')[0])));
    }

    [Fact]
    public void Transacciones_popup_of_Persuasivos_lists_the_batches_and_picks_one()
    {
        // C3 is paid but still gets a notice in batch 2 here, so the listing shows that it is not
        // filtered by fine state.
        App.Sql(Multas + "INSERT INTO persuasivos(comparendo,fecha,fecven,transaccion) VALUES ('C1','2024-02-01','2024-03-01',2),('C3','2024-02-01','2024-03-01',2);");
        using var ctx = _app.Pagina();
        var p = ctx.Render<Persuasivo>();

        p.Find("select").Change("4");
        p.WaitForElement(".input-group-append button:not([disabled])").Click();

        p.WaitForAssertion(() => Assert.Equal(2, Filas(p, ".modal-body").Length));
        var filas = Filas(p, ".modal-body");
        Assert.StartsWith("1|", filas[0]);
        Assert.EndsWith("|1|", filas[0]);
        Assert.StartsWith("2|", filas[1]);
        Assert.EndsWith("|1|", filas[1]);
        // Clicking the first cell of the second popup row picks batch 2.
        p.FindAll(".modal-body tr.rz-data-row")[1].QuerySelector("td")!.Click();
        Boton(p, "Seleccionar").Click();
        Boton(p, "Consultar").Click();

        // The listing shows the paid fine C3 as well.
        p.WaitForAssertion(() => Assert.Equal(new[] { "C1", "C3" }, Filas(p).Select(f => f.Split('|')[0])));
    }

    [Fact]
    public void Pasar_a_Coactivo_by_batch_opens_procesos_that_Consultar_lists()
    {
        // Batch 2 holds C1, C2, C3 and C6, but C3 is paid and C6 already has a proceso.
        App.Sql(Multas + "INSERT INTO persuasivos(comparendo,fecha,fecven,transaccion) VALUES ('C1','2024-02-01','2024-03-01',2),('C2','2024-02-01','2024-03-01',2),('C3','2024-02-01','2024-03-01',2),('C6','2024-02-01','2024-03-01',2);");
        using var ctx = _app.Pagina();
        App.Responder(ctx);
        var p = ctx.Render<Pcoactivos>();

        p.Find("select").Change("4");
        p.WaitForElement("input[type=text]:not([disabled])").Change("2");
        Boton(p, "Pasar a Coactivo").Click();

        // Only C1 and C2 gain a proceso, which makes three rows together with C6's seeded one.
        p.WaitForAssertion(() => Assert.Equal("C1,C2,C6", App.Sql("SELECT string_agg(comparendo,',' ORDER BY comparendo) FROM procesos")));
        // The new procesos take their own id as both expediente and resolución.
        Assert.Equal(2L, App.Sql(@"SELECT count(*) FROM procesos WHERE comparendo IN ('C1','C2') AND estado=1 AND fecha_mdto=current_date
            AND fecha_proc=current_date AND expediente=id::text AND resolucion=id::text"));

        Boton(p, "Consultar").Click();

        // The grid's first two columns are expected to be expediente|comparendo, in id order.
        var esperadas = ((string)App.Sql("SELECT string_agg(expediente||'|'||comparendo,',' ORDER BY id) FROM procesos")).Split(',');
        p.WaitForAssertion(() => Assert.Equal(esperadas, Filas(p).Select(f => string.Join("|", f.Split('|').Take(2)))));
        // The date uses the current culture's default format; only the two new procesos carry
        // today's date, while C6's is 2024-01-01.
        var hoy = DateTime.Today.ToString();
        Assert.Equal(2, Filas(p).Count(f => f.Contains(hoy)));
    }

    [Fact]
    public void Comparendo_picked_in_the_search_dialog_is_what_Consultar_lists()
    {
        // Moving C6 to document 222 makes it the only fine that the dialog's search finds.
        App.Sql(Multas + "UPDATE comparendos SET cedula='222' WHERE comparendo='C6'");
        using var ctx = _app.Pagina();
        // The dialog host is rendered on its own, so dialogs opened by the page appear in its
        // markup.
        var dialogo = ctx.Render<Radzen.Blazor.RadzenDialog>();
        var p = ctx.Render<Pcoactivos>();

        // Option 1 enables the fine-number field, and its button opens the search dialog.
        p.Find("select").Change("1");
        p.WaitForElement(".input-group-append button:not([disabled])").Click();
        dialogo.WaitForElement("#comparendoBusqueda").Change("222");
        dialogo.Find(".input-group-append button").Click();
        dialogo.WaitForElement("tr.rz-data-row td").Click();
        Boton(dialogo, "Seleccionar").Click();
        p.WaitForAssertion(() => Assert.Equal("C6", p.FindAll("input[type=text]")[0].GetAttribute("value")));
        Boton(p, "Consultar").Click();

        // C6's seeded proceso has expediente '1'.
        p.WaitForAssertion(() => Assert.Equal("1|C6", string.Join("|", Filas(p).Single().Split('|').Take(2))));
    }
}
