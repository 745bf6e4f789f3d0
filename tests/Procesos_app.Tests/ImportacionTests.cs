/*
 * Feeds text files to the Pimportacion page through its InputFile, checks the grid that previews
 * the readable lines, and then presses Procesar and inspects the comparendos and infractores
 * tables. Its Pagina helper confirms every dialog, so Procesar runs without a prompt stopping it.
 * Multa writes fine lines at the column positions the reader expects. Other tests cover a database
 * error, a user without permission, and the payments tab.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Procesos_app.Pages.PImportacion;
using Radzen;

namespace Procesos_app.Tests;

public class ImportacionTests : IDisposable
{
    private readonly App _app = new();

    public void Dispose() => _app.Dispose();

    private BunitContext Pagina(string rol = "2")
    {
        var ctx = _app.Pagina(rol);
        App.Responder(ctx, true);
        return ctx;
    }

    /// <summary>A fines line of 59 columns, as Leer_plano reads them.</summary>
    private static string Multa(string comp, string cedula, string apellidos, int valor, int adic, string polca, string notificada = "")
    {
        // Unset columns stay null and are written as empty fields, so each line keeps exactly 59
        // comma-separated fields.
        var c = new string[59];
        (c[1], c[2], c[3], c[4], c[7], c[9]) = (comp, "2024-03-05", "10:30", "Calle 1", "ABC123", "1");
        (c[14], c[15], c[16], c[17], c[18]) = (cedula, "1", "Ana", apellidos, "30");
        (c[50], c[51], c[53], c[54], c[55], c[56]) = (valor.ToString(), adic.ToString(), "4", polca, "C02", "0");
        (c[36], c[57], c[58]) = ("AG1", notificada == "" ? "N" : "S", notificada);
        return string.Join(",", c.Select(v => v ?? ""));
    }

    private static void Cargar(IRenderedComponent<Pimportacion> pagina, string texto) =>
        pagina.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText(texto, "file.txt"));

    private static void Procesar(IRenderedComponent<Pimportacion> pagina) =>
        pagina.FindAll("button").Single(b => b.TextContent == "Procesar").Click();

    private static void FilasEnGrilla(IRenderedComponent<Pimportacion> pagina, params string[] comparendos) =>
        pagina.WaitForAssertion(() => Assert.Equal(comparendos,
            pagina.FindAll("tr.rz-data-row").Select(f => f.QuerySelector("td")!.TextContent.Trim())));

    [Fact]
    public void Fines_file_stores_fines_and_offenders_and_a_second_run_updates_them()
    {
        using var ctx = Pagina();
        var pagina = ctx.Render<Pimportacion>();

        // The short line "C3,corta" is expected to be skipped, so only C1 and C2 reach the grid.
        Cargar(pagina, Multa("C1", "111", "Rojas", 100, 20, "S") + "\n" + Multa("C2", "222", "Diaz", 200, 30, "N", "2024-03-20") + "\nC3,corta\n");
        FilasEnGrilla(pagina, "C1", "C2");
        Procesar(pagina);

        // C1 (column 54 "S") is stored with entidad 2, no notification date and fotomulta false;
        // C2 is stored with entidad 1, its notification date and fotomulta true.
        pagina.WaitForAssertion(() => Assert.Equal("C1 100 2 - f|C2 200 1 2024-03-20 t", App.Sql(
            "SELECT string_agg(concat_ws(' ',comparendo,valor,entidad,coalesce(fecha_notif::text,'-'),fotomulta),'|' ORDER BY comparendo) FROM comparendos WHERE estado=1")));
        Assert.Equal("111 Rojas|222 Diaz", App.Sql("SELECT string_agg(cedula||' '||apellidos,'|' ORDER BY cedula) FROM infractores WHERE tipo_ident=1"));

        // With cobra_adicional on, the stored value becomes value plus additional: C1 is
        // 150+20=170 and C2 is 200+30=230.
        App.Sql("UPDATE parametros SET cobra_adicional=true");
        Cargar(pagina, Multa("C1", "111", "Rojas Paz", 150, 20, "S") + "\n" + Multa("C2", "222", "Diaz", 200, 30, "N") + "\n");
        FilasEnGrilla(pagina, "C1", "C2");
        pagina.WaitForAssertion(() => Assert.Contains("150", pagina.Find("tr.rz-data-row").TextContent));
        Procesar(pagina);

        pagina.WaitForAssertion(() => Assert.Equal("C1 170|C2 230",
            App.Sql("SELECT string_agg(comparendo||' '||valor,'|' ORDER BY comparendo) FROM comparendos")));
        // The second run overwrites the offender's surname.
        Assert.Equal("111 Rojas Paz|222 Diaz", App.Sql("SELECT string_agg(cedula||' '||apellidos,'|' ORDER BY cedula) FROM infractores"));
    }

    [Fact]
    public void Fines_file_the_database_refuses_gives_an_alert()
    {
        using var ctx = Pagina();
        var titulos = new List<string>();
        ctx.Services.GetRequiredService<DialogService>().OnOpen += (titulo, _, _, _) => titulos.Add(titulo);
        var pagina = ctx.Render<Pimportacion>();
        // The rename happens after the page renders and breaks the next load; each test gets a new
        // database, so the rename does not carry over.
        App.Sql("ALTER TABLE importados RENAME TO importados_x");

        Cargar(pagina, Multa("C1", "111", "Rojas", 100, 20, "S"));

        pagina.WaitForAssertion(() => Assert.Equal(new[] { "Importar Plano" }, titulos));
    }

    [Fact]
    public void Standard_user_cannot_process_fines()
    {
        // Role 1 gets only GestorPolicy.
        using var ctx = Pagina("1");
        var titulos = new List<string>();
        ctx.Services.GetRequiredService<DialogService>().OnOpen += (titulo, _, _, _) => titulos.Add(titulo);
        var pagina = ctx.Render<Pimportacion>();
        Cargar(pagina, Multa("C1", "111", "Rojas", 100, 20, "S"));
        FilasEnGrilla(pagina, "C1");

        Procesar(pagina);

        pagina.WaitForAssertion(() => Assert.Equal(new[] { "Permisos Insuficientes" }, titulos));
        // Nothing is stored when processing is refused.
        Assert.Equal(0L, App.Sql("SELECT count(*) FROM comparendos"));
    }

    [Fact]
    public void Payments_file_marks_its_fines_paid()
    {
        App.Sql("INSERT INTO comparendos(comparendo,fecha,estado) VALUES ('C1','2024-03-05',1),('C2','2024-03-05',1)");
        using var ctx = Pagina();
        var pagina = ctx.Render<Pimportacion>();
        pagina.FindAll("button.nav-link")[1].Click();
        pagina.WaitForAssertion(() => Assert.Contains("active", pagina.FindAll("button.nav-link")[1].ClassName));

        // Of the data lines, only C2's is expected in the grid: C1's line has a non-numeric
        // amount, and "C1,corta" is too short.
        Cargar(pagina, "n,fecha,hora,fecha_real,canal,descrip,efectivo,cheque,recaudo,otro,infractor,tipo,divipo,num,comparendo\r\n"
            + "1,2024-04-01,09:00,20240401,01,pago,150000,0,150000,x,111,1,05001,9,C2\r\n1,2024-04-01,09:00,20240401,01,pago,mil,0,1000,x,111,1,05001,9,C1\r\nC1,corta\r\n");
        FilasEnGrilla(pagina, "C2");
        Procesar(pagina);

        // Only C2 moves to state 2; C1 stays pending.
        pagina.WaitForAssertion(() => Assert.Equal("C1 1|C2 2",
            App.Sql("SELECT string_agg(comparendo||' '||estado,'|' ORDER BY comparendo) FROM comparendos")));
    }
}
