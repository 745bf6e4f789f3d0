/*
 * Exercises the Consulta page, which looks up one fine by number and shows its offender, its
 * proceso and its attached documents. The constructor seeds one offender with a pending fine,
 * 99001, and a paid fine, 99002, and it empties the documents folder so that stored files from
 * earlier runs cannot satisfy the assertions. Buscar types a number and presses the first search
 * button, and the other tests build on that; the second button of the same group opens the
 * search-by-document dialog.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Procesos_app.Pages.PConsulta;
using Radzen;
using Radzen.Blazor;

namespace Procesos_app.Tests;

public class ConsultaTests : IDisposable
{
    private readonly App _app = new();
    /// <summary>
    /// The 10-second timeout is passed to each WaitForAssertion in place of bunit's default.
    /// </summary>
    private static readonly TimeSpan Espera = TimeSpan.FromSeconds(10);
    /// <summary>
    /// The path is relative to the current directory and ends in the test database's name; the
    /// upload test expects attached files to be written there.
    /// </summary>
    private static readonly string Carpeta = Path.GetFullPath(Path.Combine("Archivos", App.Db));

    public ConsultaTests()
    {
        // Deletes the folder recursively, so each test starts without stored documents.
        if (Directory.Exists(Carpeta)) Directory.Delete(Carpeta, true);
        App.Sql(@"INSERT INTO infractores(tipo_ident,cedula,nombre,apellidos) VALUES (1,'1010','JUAN','PEREZ');
                  INSERT INTO infracciones VALUES ('C02','Estacionar en sitio prohibido');
                  INSERT INTO comparendos(comparendo,fecha,hora,lugar,cedula,tipo_id,placa,infraccion,valor,estado,agente,entidad,resol,fotomulta)
                  VALUES ('99001','2024-03-15','10:30','CALLE 5 # 3-20','1010',1,'ABC123','C02',500000,1,'AG7',2,'RS-44',true),
                         ('99002','2024-06-01','08:00','AV 1','1010',1,'ABC123','C02',500000,2,'AG7',1,'',false)");
    }

    public void Dispose() => _app.Dispose();

    private static IRenderedComponent<Consulta> Buscar(BunitContext ctx, string comparendo)
    {
        var pagina = ctx.Render<Consulta>();
        pagina.Find("#comparendoBusqueda").Change(comparendo);
        pagina.FindAll(".input-group-append button")[0].Click();
        return pagina;
    }

    private static void Pulsar(IRenderedComponent<Consulta> pagina, string texto) =>
        pagina.FindAll("button").First(b => b.TextContent.Contains(texto)).Click();

    [Fact]
    public void Search_shows_the_fine_its_offender_and_its_proceso()
    {
        App.Sql("INSERT INTO procesos(comparendo,fecha_mdto,estado,resolucion,expediente,fecha_proc) VALUES ('99001','2025-02-01',1,'R-77','EXP-1','2025-02-01')");
        using var ctx = _app.Pagina();

        var pagina = Buscar(ctx, "99001");

        pagina.WaitForAssertion(() =>
        {
            var texto = pagina.Markup;
            // The labels are those the page is expected to render for the seeded codes and values,
            // with date and time joined as dd/MM/yyyy HH:mm.
            foreach (var dato in new[] { "Cedula Ciudadania", "1010", "PEREZ JUAN", "15/03/2024 10:30", "RS-44", "C02",
                         "Estacionar en sitio prohibido", "AG7", "ABC123", "Pendiente Pago", "Polca", "CALLE 5 # 3-20",
                         "MANDAMIENTO DE PAGO RESOL: R-77 DEL : 01/02/2025" })
                Assert.Contains(dato, texto);
            // The checkbox reflects fotomulta=true.
            Assert.True(pagina.Find("input[name=check]").HasAttribute("checked"));
        }, Espera);
        // The second tab lists the fine's procesos.
        pagina.FindAll("button.nav-link")[1].Click();
        pagina.WaitForAssertion(() => Assert.Contains("R-77", pagina.Find(".rz-data-row").TextContent), Espera);
    }

    [Fact]
    public void Unknown_or_blank_number_gives_an_alert_and_shows_no_fine()
    {
        using var ctx = _app.Pagina();
        var dialogo = ctx.Render<RadzenDialog>();

        var pagina = Buscar(ctx, "12345");

        dialogo.WaitForAssertion(() => Assert.Contains("Comparendo No Encontrado, Por Favor Verifique.", dialogo.Markup), Espera);
        Assert.DoesNotContain("PEREZ", pagina.Markup);
        dialogo.Find(".rz-dialog button").Click();
        // After the not-found alert is closed, a blank number must give a different alert.
        pagina.Find("#comparendoBusqueda").Change("");
        pagina.FindAll(".input-group-append button")[0].Click();
        dialogo.WaitForAssertion(() => Assert.Contains("Por favor, ingresa un valor en el campo comparendo.", dialogo.Markup), Espera);
    }

    [Fact]
    public void Search_dialog_hands_the_picked_fine_back_to_the_page()
    {
        using var ctx = _app.Pagina();
        var dialogo = ctx.Render<RadzenDialog>();
        var pagina = ctx.Render<Consulta>();

        // The second search-group button opens the search-by-document dialog.
        pagina.FindAll(".input-group-append button")[1].Click();
        dialogo.WaitForAssertion(() => Assert.Contains("Busqueda Comparendos Por Cédula", dialogo.Markup), Espera);
        dialogo.Find("#comparendoBusqueda").Change("1010");
        dialogo.Find(".input-group-append button").Click();
        // Both seeded fines belong to document 1010.
        dialogo.WaitForAssertion(() => Assert.Equal(2, dialogo.FindAll(".rz-data-row").Count), Espera);
        dialogo.FindAll(".rz-data-row td").First(td => td.TextContent.Trim() == "99002").Click();
        dialogo.WaitForAssertion(() => Assert.Contains(dialogo.FindAll("button"), b => b.TextContent.Contains("Seleccionar")), Espera);
        dialogo.FindAll("button").First(b => b.TextContent.Contains("Seleccionar")).Click();

        pagina.WaitForAssertion(() =>
        {
            // The dialog is expected to close once the fine is picked.
            Assert.Empty(dialogo.FindAll(".rz-dialog"));
            Assert.Equal("99002", pagina.Find("#comparendoBusqueda").GetAttribute("value"));
        }, Espera);
    }

    [Fact]
    public void Attached_document_is_stored_listed_and_downloaded()
    {
        using var ctx = _app.Pagina();
        // Registers a client for the in-memory test server, so that an HttpClient resolved from
        // these services reaches the program.
        ctx.Services.AddSingleton(_app.CreateClient());
        var pagina = Buscar(ctx, "99001");
        pagina.WaitForAssertion(() => Assert.Contains("PEREZ JUAN", pagina.Markup), Espera);

        Pulsar(pagina, "Cargar Pdf");
        pagina.WaitForElement("#detalleModal[style*=block] input[type=text]").Change("Acta de notificacion");
        pagina.Find("#detalleModal input[type=date]").Change("2025-03-10");
        pagina.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("contenido del acta", "acta.pdf"));
        Pulsar(pagina, "Grabar");

        // Stored files are named as the fine number, an underscore and the uploaded file name.
        var ruta = Path.Combine(Carpeta, "99001_acta.pdf");
        pagina.WaitForAssertion(() =>
        {
            Assert.Contains("Acta de notificacion", pagina.Find(".rz-data-row").TextContent);
            Assert.Equal("contenido del acta", File.ReadAllText(ruta));
        }, Espera);
        Assert.Equal("99001_acta.pdf|2025-03-10", App.Sql("SELECT archivo||'|'||fecha FROM documentos WHERE comparendo='99001'"));

        pagina.Find(".rz-data-row button").Click();
        pagina.WaitForAssertion(() =>
        {
            // Loose JS interop records the call, so the file name and stream that the page sent
            // can be checked.
            var descarga = ctx.JSInterop.Invocations["downloadFileFromStream"].Single();
            Assert.Equal("99001_acta.pdf", descarga.Arguments[0]);
            Assert.Equal("contenido del acta", new StreamReader(((DotNetStreamReference)descarga.Arguments[1]!).Stream).ReadToEnd());
        }, Espera);
    }

    [Fact]
    public void Deleting_a_document_removes_its_row_and_its_stored_file()
    {
        // Seeds a document row together with its file, so that deletion has both to remove.
        App.Sql("INSERT INTO documentos(comparendo,nombre,fecha,archivo) VALUES ('99001','Acta','2025-03-10','99001_acta.pdf')");
        Directory.CreateDirectory(Carpeta);
        var ruta = Path.Combine(Carpeta, "99001_acta.pdf");
        File.WriteAllText(ruta, "acta");
        using var ctx = _app.Pagina();
        var pagina = Buscar(ctx, "99001");
        pagina.WaitForAssertion(() => Assert.Contains("Acta", pagina.Find(".rz-data-row").TextContent), Espera);

        // Confirms the deletion prompt.
        App.Responder(ctx, true);
        // The second button in the document row deletes.
        pagina.FindAll(".rz-data-row button")[1].Click();

        pagina.WaitForAssertion(() =>
        {
            Assert.Empty(pagina.FindAll(".rz-data-row"));
            Assert.False(File.Exists(ruta));
        }, Espera);
        Assert.Equal(0L, App.Sql("SELECT count(*) FROM documentos"));
    }
}
