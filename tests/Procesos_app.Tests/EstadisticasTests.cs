/*
 * Opens the statistics page, waits for its first chart to load, then switches to the second tab
 * and queries a date range to check the per-infraction chart.
 */
using Bunit;
using Procesos_app.Pages.PEstadisticas;

namespace Procesos_app.Tests;

public class EstadisticasTests : IDisposable
{
    private readonly App _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public void Consultar_counts_fines_per_infraction_between_the_chosen_dates()
    {
        App.Sql(@"INSERT INTO comparendos(comparendo,fecha,infraccion,estado) VALUES ('C1','2024-03-01','C02',1),
                  ('C2','2024-03-31','C02',2),('C3','2024-03-15','D12',1),('C4','2024-02-29','E01',1),('C5','2024-04-01','E01',1),('C6','2024-03-10','C02',3)");
        using var ctx = _app.Pagina();
        var pagina = ctx.Render<Pestatisticas>();
        // Waits for the default chart to appear, so the tab switch does not race the first load.
        pagina.WaitForAssertion(() => Assert.Contains("Mandamiento de Pago", pagina.Find(".rz-chart").TextContent));
        pagina.FindAll("button.nav-link")[1].Click();

        pagina.WaitForElements("input[type=date]")[0].Change("2024-03-01");
        pagina.FindAll("input[type=date]")[1].Change("2024-03-31");
        pagina.FindAll("button").Single(b => b.TextContent == "Consultar").Click();

        pagina.WaitForAssertion(() =>
        {
            var grafico = pagina.Find(".rz-chart");
            Assert.Equal(new[] { "C02", "D12" }, grafico.QuerySelectorAll(".rz-legend-item-text").Select(t => t.TextContent.Trim()));
            // Expects two C02 fines and one D12 fine from these rows.
            Assert.Equal(new[] { "2", "1" }, grafico.QuerySelectorAll("text.rz-series-data-label").Select(t => t.TextContent));
        });
    }
}
