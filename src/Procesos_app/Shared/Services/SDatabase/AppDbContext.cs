/*
 * EF Core context with no entity sets, bound to the municipio-specific Npgsql connection.
 */
using Microsoft.EntityFrameworkCore;

namespace Procesos_app.Shared.Services.SDatabase
{
    public class AppDbContext : DbContext
    {
        public AppDbContext(DbContextOptions<AppDbContext> options) : base(options)
        {
        }
    }
}
