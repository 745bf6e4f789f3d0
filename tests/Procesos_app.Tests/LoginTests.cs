/*
 * Tests sign-in through App.Ingresar and check the redirect it answers with and the authentication
 * cookie it sets. The first test reads the claims back by unprotecting the cookie with the app's
 * own ticket format. The second test checks that a wrong password gives the error redirect with no
 * cookie, and that a disabled user gets the same redirect.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Procesos_app.Tests;

public class LoginTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own App, which
    /// Dispose releases.
    /// </summary>
    private readonly App _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task Seeded_admin_signs_in_with_its_claims()
    {
        var respuesta = await _app.Ingresar("admin", "123");

        Assert.Equal("/Principal", respuesta.Headers.Location?.ToString());
        // Single fails the test if the response sets no authentication cookie or more than one.
        var cookie = respuesta.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith(".AspNetCore.Cookies="));
        // A header such as "name=value; path=/" splits on ';' into "name=value", and cutting the
        // name prefix leaves only the protected ticket.
        var valor = cookie.Split(';')[0].Substring(".AspNetCore.Cookies=".Length);
        // The cookie scheme's options as registered in the app supply the TicketDataFormat that
        // wrote the cookie, so Unprotect can read it.
        var opciones = _app.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>()
            .Get(CookieAuthenticationDefaults.AuthenticationScheme);
        var usuario = opciones.TicketDataFormat.Unprotect(valor)!.Principal;
        Assert.Equal("admin", usuario.Identity!.Name);
        Assert.Equal("1", usuario.FindFirst("UserId")!.Value);
        Assert.True(usuario.IsInRole("2"));
        Assert.Equal(App.Db, usuario.FindFirst("Municipio")!.Value);
    }

    [Fact]
    public async Task Wrong_password_or_disabled_user_is_refused()
    {
        var mala = await _app.Ingresar("admin", "1234");
        Assert.Equal("/?error=1", mala.Headers.Location?.ToString());
        // A refused sign-in must not set any cookie.
        Assert.False(mala.Headers.Contains("Set-Cookie"));

        // Disabling every row makes the admin's correct password fail too.
        App.Sql("UPDATE usuarios SET habilitado=false");
        var deshabilitado = await _app.Ingresar("admin", "123");
        Assert.Equal("/?error=1", deshabilitado.Headers.Location?.ToString());
    }
}
