/*
 * Renders the dashboard on seeded fines in different states and years, then checks the summary
 * card and the data labels and axis texts of its two charts.
 */
using Bunit;

namespace Procesos_app.Tests;

public class DashboardTests : IDisposable
{
    private readonly App _app = new();

    public void Dispose() => _app.Dispose();

    private static string[] Textos(AngleSharp.Dom.IElement grafico, string clase) =>
        grafico.QuerySelectorAll("text." + clase).Select(t => t.TextContent).ToArray();

    [Fact]
    public void Card_counts_pending_fines_without_proceso_and_both_charts_show_their_rows()
    {
        // C4 has a proceso in state 2, and C5 is dated far in the future.
        App.Sql(@"INSERT INTO comparendos(comparendo,fecha,estado) VALUES ('C1','2024-03-01',1),('C2','2024-05-01',1),
                  ('C3','2023-01-01',2),('C4','2025-01-01',1),('C5','2999-01-01',1);
                  INSERT INTO procesos(comparendo,fecha_mdto,estado) VALUES ('C4','2025-02-01',2)");
        using var ctx = _app.Pagina();

        var pagina = ctx.Render<Procesos_app.Pages.Index>();

        pagina.WaitForAssertion(() =>
        {
            // The card is expected to read 2 for these five fines.
            Assert.Equal("2", pagina.Find(".card-header.pt-0").TextContent.Trim());
            var graficos = pagina.FindAll(".rz-chart");
            Assert.Equal(2, graficos.Count);
            Assert.Contains("Notificado", Textos(graficos[0], "rz-tick-text"));
            Assert.Equal(new[] { "0", "1", "0", "0", "0" }, Textos(graficos[0], "rz-series-data-label"));
            var anios = Textos(graficos[1], "rz-tick-text");
            Assert.Contains("2024", anios);
            Assert.Contains("2023", anios);
            // Sorted before comparing, because the test does not fix the order of the bars; 2024
            // holds two fines.
            Assert.Equal(new[] { "1", "1", "2" }, Textos(graficos[1], "rz-series-data-label").Order());
        });
    }
}
