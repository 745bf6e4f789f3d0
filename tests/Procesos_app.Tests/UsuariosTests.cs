/*
 * Tests the PUsers user page with bUnit together with real sign-ins through App.Ingresar. The
 * constructor adds the user jperez, so each test begins with the seeded admin and jperez. Contexto
 * builds a page context for a role. Abrir waits until the grid lists admin. Editar opens a user's
 * form, and CambiarClave fills the password dialog. The tests check stored rows and BCrypt hashes
 * through App.Sql, and check sign-in redirects.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Procesos_app.Pages.PUsers;

namespace Procesos_app.Tests;

public class UsuariosTests : IDisposable
{
    private readonly App _app = new();

    /// <summary>
    /// INSERT SELECT adds one row for each existing user. With only admin present, jperez gets
    /// admin's mun and hash, so jperez's password starts as "123".
    /// </summary>
    public UsuariosTests() =>
        App.Sql("INSERT INTO usuarios(login,nombre,nivel,municipio,mun,habilitado,clave) SELECT 'jperez','Juan Perez',1,1,mun,true,clave FROM usuarios");

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// Role "2" is the default, and the tests use it as the administrator role.
    /// </summary>
    private BunitContext Contexto(string rol = "2")
    {
        var ctx = _app.Pagina(rol);
        App.Responder(ctx);
        return ctx;
    }

    private static string[] Filas(IRenderedComponent<PUsuarios> pagina) =>
        pagina.FindAll(".rz-data-row").Select(f => f.TextContent).ToArray();

    private static IRenderedComponent<PUsuarios> Abrir(BunitContext ctx)
    {
        var pagina = ctx.Render<PUsuarios>();
        pagina.WaitForAssertion(() => Assert.Contains(Filas(pagina), f => f.Contains("admin")));
        return pagina;
    }

    /// <summary>Clicks and waits for the handler to end, dialogs it awaits included.</summary>
    private static Task Pulsar(IRenderedComponent<PUsuarios> pagina, string css, string texto) =>
        pagina.FindAll(css).First(b => b.TextContent.Trim() == texto).ClickAsync(new MouseEventArgs());

    private static IElement Campo(IRenderedComponent<PUsuarios> pagina, string etiqueta) =>
        pagina.FindAll(".form-group").First(g => g.QuerySelector("label")!.TextContent == etiqueta).QuerySelector("input")!;

    /// <summary>Clicks the row's Editar and waits for its user in the form.</summary>
    private static void Editar(IRenderedComponent<PUsuarios> pagina, string login)
    {
        pagina.FindAll(".rz-data-row").First(f => f.TextContent.Contains(login)).QuerySelector("button")!.Click();
        // Waits until the modal is shown holding an input with that login, so the form has the
        // chosen user before fields change.
        pagina.WaitForElement($"#detalleModal[style*=block] input[value='{login}']");
    }

    private static async Task CambiarClave(IRenderedComponent<PUsuarios> pagina, string actual, string nueva, string confirmar)
    {
        await Pulsar(pagina, "button", "Cambiar Contraseña");
        // The three password inputs are, in order, current, new and confirmation.
        pagina.FindAll("input[type=password]")[0].Change(actual);
        pagina.FindAll("input[type=password]")[1].Change(nueva);
        pagina.FindAll("input[type=password]")[2].Change(confirmar);
        await Pulsar(pagina, "button", "Cambiar");
    }

    private static string Clave(string login) => (string)App.Sql($"SELECT clave FROM usuarios WHERE login='{login}'");

    [Fact]
    public void Administrador_sees_the_users_and_finds_them_by_name()
    {
        using var ctx = Contexto();
        var pagina = Abrir(ctx);
        // The administrator sees both admin and jperez.
        Assert.Equal(2, Filas(pagina).Length);

        pagina.Find("#buscarnit").Change("Juan");
        // A search on the name fragment "Juan" leaves only jperez's row.
        pagina.Find(".input-group-append button").Click();

        pagina.WaitForAssertion(() => Assert.Contains("jperez", Assert.Single(Filas(pagina))));
    }

    [Fact]
    public void User_who_is_not_Administrador_sees_only_their_own_row()
    {
        using var ctx = Contexto("1");
        var pagina = Abrir(ctx);

        // Role "1" sees one row, not jperez's, and that row has no Editar button.
        Assert.DoesNotContain("jperez", Assert.Single(Filas(pagina)));
        Assert.Empty(pagina.FindAll(".rz-data-row button"));
    }

    [Fact]
    public async Task Added_user_signs_in_with_123_and_then_with_the_password_changed_on_the_page()
    {
        using var ctx = Contexto();
        var pagina = Abrir(ctx);
        // "add" is the icon text the add button renders.
        await Pulsar(pagina, "button.rz-button", "add");
        Campo(pagina, "Login").Change("mruiz");
        await Pulsar(pagina, "#detalleModal button", "Agregar");
        // With only Login filled, Agregar stores nothing, and the count stays at admin plus
        // jperez.
        Assert.Equal(2L, App.Sql("SELECT count(*) FROM usuarios"));

        Campo(pagina, "Nombre").Change("Maria Ruiz");
        await Pulsar(pagina, "#detalleModal button", "Agregar");
        Assert.Contains(Filas(pagina), f => f.Contains("mruiz") && f.Contains("admin"));
        // The new user's mun takes the App.Db value.
        Assert.Equal(App.Db, App.Sql("SELECT mun FROM usuarios WHERE login='mruiz'"));
        // A new user signs in with the default password "123".
        Assert.Equal("/Principal", (await _app.Ingresar("mruiz", "123")).Headers.Location?.ToString());

        Editar(pagina, "mruiz");
        await CambiarClave(pagina, "123", "abc9", "abc9");

        Assert.Equal("/Principal", (await _app.Ingresar("mruiz", "abc9")).Headers.Location?.ToString());
        // After the change the old password "123" is refused.
        Assert.Equal("/?error=1", (await _app.Ingresar("mruiz", "123")).Headers.Location?.ToString());
    }

    [Fact]
    public async Task Added_user_keeps_the_chosen_alcaldia()
    {
        using var ctx = Contexto();
        var pagina = Abrir(ctx);
        await Pulsar(pagina, "button.rz-button", "add");
        Campo(pagina, "Login").Change("mruiz");
        Campo(pagina, "Nombre").Change("Maria Ruiz");
        // The #lClaseVehiculo select picks the alcaldía, and the check below shows municipio
        // holding 2.
        pagina.Find("#lClaseVehiculo").Change("2");
        await Pulsar(pagina, "#detalleModal button", "Agregar");

        Assert.Equal("2 Predial_Wellemex", App.Sql("SELECT municipio||' '||mun FROM usuarios WHERE login='mruiz'"));
    }

    [Fact]
    public async Task Wrong_or_former_current_password_or_a_mismatch_is_refused()
    {
        var antes = Clave("jperez");
        using var ctx = Contexto();
        var pagina = Abrir(ctx);
        Editar(pagina, "jperez");

        // A wrong current password leaves the hash unchanged, checked by text since no new hash
        // was written.
        await CambiarClave(pagina, "999", "abc9", "abc9");
        Assert.Equal(antes, Clave("jperez"));

        await CambiarClave(pagina, "123", "abc9", "abc8");
        Assert.Equal(antes, Clave("jperez"));

        // An empty new password is refused even when both fields match.
        await CambiarClave(pagina, "123", "", "");
        Assert.Equal(antes, Clave("jperez"));

        await CambiarClave(pagina, "123", "abc9", "abc9");
        // After the change to abc9, "123" is no longer current, so this second change fails and
        // the hash still verifies abc9.
        await CambiarClave(pagina, "123", "xyz1", "xyz1");
        Assert.True(BCrypt.Net.BCrypt.Verify("abc9", Clave("jperez")));
    }

    [Fact]
    public async Task Reset_brings_back_the_default_password_which_then_opens_a_change()
    {
        // Stores a BCrypt hash of abc9 so the reset has a non-default password to replace.
        App.Sql($"UPDATE usuarios SET clave='{BCrypt.Net.BCrypt.HashPassword("abc9")}' WHERE login='jperez'");
        using var ctx = Contexto();
        var pagina = Abrir(ctx);
        Editar(pagina, "jperez");

        await Pulsar(pagina, "button", "Resetear Clave");
        // BCrypt hashes are salted, so the test checks the password with Verify instead of
        // comparing text.
        Assert.True(BCrypt.Net.BCrypt.Verify("123", Clave("jperez")));

        // Opens jperez's form again after the reset, and the restored "123" then works as the
        // current password.
        Editar(pagina, "jperez");
        await CambiarClave(pagina, "123", "xyz1", "xyz1");
        Assert.True(BCrypt.Net.BCrypt.Verify("xyz1", Clave("jperez")));
    }

    [Fact]
    public async Task Administrador_edit_is_stored()
    {
        using var ctx = Contexto();
        var pagina = Abrir(ctx);
        Editar(pagina, "jperez");

        Campo(pagina, "Nombre").Change("Juan P. Rojas");
        await Pulsar(pagina, "#detalleModal button", "Actualizar");

        // Actualizar writes the edited name to the user's row.
        Assert.Equal("Juan P. Rojas", App.Sql("SELECT nombre FROM usuarios WHERE login='jperez'"));
    }
}
