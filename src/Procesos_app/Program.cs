/*
 * Configures and starts the web host with a Dapper date handler, server Razor components with
 * Radzen, and scoped data services that build their connections through ConnectionService. It also
 * sets up cookie sign-in and role policies. Two endpoints sit outside the components: the login
 * post, which checks the BCrypt hash and issues the cookie, and a file download from the storage
 * folder. The municipio picked at login decides which connection string and storage path later
 * calls use.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Procesos_app;
using Procesos_app.Shared.Components.ComponentServices.BusquedaService;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services;
using Procesos_app.Shared.Services.FileHandler;
using Procesos_app.Shared.Services.SCoactivos;
using Procesos_app.Shared.Services.SDatabase;
using Procesos_app.Shared.Services.SEstadisticas;
using Procesos_app.Shared.Services.SImportados;
using Procesos_app.Shared.Services.SInfractores;
using Procesos_app.Shared.Services.SParametros;
using Procesos_app.Shared.Services.Spersuasivo;
using Procesos_app.Shared.Services.SUser;
using Procesos_app.Shared.Services.UserAccesor;
using Radzen;

var builder = WebApplication.CreateBuilder(args);

// Registered globally before any query runs, so every Dapper read into a DateTime passes through
// FechaTypeHandler.
SqlMapper.AddTypeHandler(new FechaTypeHandler());

builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddRadzenComponents();
builder.Services.AddHttpContextAccessor();
builder.Services.AddHttpClient();

builder.Services.AddScoped<IUserContextService, UserContextService>();
builder.Services.AddScoped<IConnectionService, ConnectionService>();
// The connection string is resolved per scope through IConnectionService, so the context follows
// the current user's municipio.
builder.Services.AddDbContext<AppDbContext>((services, options) =>
    options.UseNpgsql(services.GetRequiredService<IConnectionService>().GetConnectionString("DefaultConnectionTemplate")));
builder.Services.AddScoped<IComparendoService, ComparendoService>();
builder.Services.AddScoped<IestadisticaService, EstadisticaService>();
builder.Services.AddScoped<IArchivoService, ArchivoService>();
builder.Services.AddScoped<ICoactivosService, CoactivoService>();
builder.Services.AddScoped<IPersuasivoService, PersuasivoService>();
builder.Services.AddScoped<IimportadosService, ImportadosService>();
builder.Services.AddScoped<IinfractoresService, InfractoresService>();
builder.Services.AddScoped<IParametroService, ParametroService>();
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddScoped<BusquedaService>();

builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options => options.LoginPath = "/");
builder.Services.AddAuthorizationBuilder()
    .AddPolicy("APolicy", policy => policy.RequireRole("2"))
    .AddPolicy("UpdatePolicy", policy => policy.RequireRole("2"))
    .AddPolicy("GestorPolicy", policy => policy.RequireAuthenticatedUser());
builder.Services.AddCascadingAuthenticationState();

var app = builder.Build();

app.UseStaticFiles();
// Authentication runs before authorization so the cookie principal exists when policies are
// evaluated.
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();

// The sign-in form of the login page posts here.
app.MapPost("/login", async (HttpContext context, IUserService userService) =>
{
    var form = await context.Request.ReadFormAsync();
    string login = form["login"];
    // Set before the user lookup because ConnectionService falls back to this value while there is
    // no Municipio claim, so the query reaches the chosen municipio's database.
    MunicipioSingleton.Municipio = form["mun"];
    // GetUserByName matches by prefix on login or nombre; the exact comparison keeps only the
    // typed login, e.g. "ana" discards a returned "anabel".
    var usuario = (await userService.GetUserByName(login)).FirstOrDefault(u => u.login == login);
    if (usuario == null || !usuario.habilitado || !userService.ValidatePasswordHash(form["clave"], usuario.clave))
    {
        // One redirect covers an unknown login, a disabled user and a wrong password alike.
        return Results.Redirect("/?error=1");
    }
    var claims = new List<Claim>
    {
        new(ClaimTypes.Name, usuario.login),
        new("UserId", usuario.id.ToString()),
        new(ClaimTypes.Role, usuario.nivel.ToString()),
        new("Municipio", MunicipioSingleton.Municipio),
    };
    await context.SignInAsync(new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme)));
    return Results.Redirect("/Principal");
}).DisableAntiforgery();

// Documents are downloaded from the storage folder by name.
app.MapGet("/api/archivos/{nombre}", (string nombre, IConnectionService connectionService) =>
    Results.File(Path.GetFullPath(Path.Combine(connectionService.GetStorageString("FileStorageTemplate").Trim(), nombre)), "application/octet-stream", nombre));

app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();

public partial class Program { }
