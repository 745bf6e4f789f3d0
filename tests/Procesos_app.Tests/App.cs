using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Procesos_app.Shared.Models;
using Radzen;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Procesos_app.Tests;

/// <summary>
/// The program as Program.cs joins it, on a test database made anew from the schema file for each
/// test (PROCESOS_TEST_DB, default Procesos_test); pages render through bunit on its services.
/// </summary>
public class App : WebApplicationFactory<Program>
{
    public static readonly string Db = Environment.GetEnvironmentVariable("PROCESOS_TEST_DB") ?? "Procesos_test";
    public static readonly string Raiz = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/Procesos_app"));
    private readonly List<IServiceScope> _scopes = new();

    public App()
    {
        Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_PROCESOS_APP", Raiz);
        MunicipioSingleton.Municipio = Db;
        NpgsqlConnection.ClearAllPools();
        using (var con = new NpgsqlConnection(Conexion("postgres")))
        {
            con.Open();
            new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{Db}\" WITH (FORCE); CREATE DATABASE \"{Db}\"", con).ExecuteNonQuery();
        }
        Sql(File.ReadAllText(Path.Combine(Raiz, "Database/schema.sql")));
    }

    public static string Conexion(string db = null) =>
        $"Host=127.0.0.1;Port=5432;Database={db ?? Db};Username=postgres;Password=postgres";

    /// <summary>Runs SQL on the test database and returns the first column of the first row.</summary>
    public static object Sql(string sql)
    {
        using var con = new NpgsqlConnection(Conexion());
        con.Open();
        return new NpgsqlCommand(sql, con).ExecuteScalar();
    }

    /// <summary>A bunit context on the program's services, signed in with the given role; Radzen's services
    /// are made on bunit's NavigationManager, as the program's is not initialized outside a circuit.</summary>
    public BunitContext Pagina(string rol = "2")
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createChart", _ => true).SetResult(new Radzen.Blazor.Rendering.Rect { Width = 450, Height = 300 });
        var scope = Services.CreateScope();
        _scopes.Add(scope);
        ctx.Services.AddFallbackServiceProvider(scope.ServiceProvider);
        ctx.Services.AddRadzenComponents();
        var auth = ctx.AddAuthorization();
        auth.SetAuthorized("admin");
        auth.SetRoles(rol);
        auth.SetClaims(new Claim("UserId", "1"), new Claim("Municipio", Db));
        auth.SetPolicies(rol == "2" ? new[] { "GestorPolicy", "APolicy", "UpdatePolicy" } : new[] { "GestorPolicy" });
        return ctx;
    }

    /// <summary>Posts the login page's form to the program's sign-in endpoint.</summary>
    public async Task<HttpResponseMessage> Ingresar(string login, string clave)
    {
        var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        return await client.PostAsync("/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["mun"] = Db, ["login"] = login, ["clave"] = clave,
        }));
    }

    /// <summary>Answers the next confirmation or alert dialog of the page with the given result.</summary>
    public static void Responder(BunitContext ctx, bool resultado = true)
    {
        var dialogos = ctx.Services.GetRequiredService<DialogService>();
        dialogos.OnOpen += (titulo, tipo, parametros, opciones) => Task.Run(() => dialogos.Close(resultado));
    }

    protected override void Dispose(bool disposing)
    {
        _scopes.ForEach(s => s.Dispose());
        base.Dispose(disposing);
    }
}
