/*
 * Reads, searches, adds and edits offenders through Dapper, opening a new Npgsql connection per
 * method from the municipio-specific connection string. Rows are identified by id for edits.
 * Procesa_Comp's upsert also writes this table, keyed on tipo_ident and cedula.
 */
using Dapper;
using Npgsql;
using Procesos_app.Models;
using Procesos_app.Shared.Services.SDatabase;

namespace Procesos_app.Shared.Services.SInfractores
{
    public interface IinfractoresService
    {
        Task<List<Infractores>> GetAll();
        Task<List<Infractores>> GetInfractoresByCedula(string cedula);
        Task<int> Add(Infractores infractor);
        Task<int> EditInfractores(Infractores infractor);
    }

    /// <summary>
    /// Offenders, one Npgsql connection per method from DefaultConnectionTemplate.
    /// </summary>
    public class InfractoresService : IinfractoresService
    {
        private readonly IConnectionService _connectionService;

        public InfractoresService(IConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        public async Task<List<Infractores>> GetAll()
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Returns every offender ordered by id.
                return connection.Query<Infractores>("SELECT * FROM infractores ORDER BY id").ToList();
            }
        }

        /// <summary>
        /// Prefix match on the document, like GetComparendosByCedula.
        /// </summary>
        public async Task<List<Infractores>> GetInfractoresByCedula(string cedula)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // E.g. "1020" matches "1020" and "10203040"; an empty cedula matches every row,
                // and % or _ typed in it act as LIKE wildcards.
                return connection.Query<Infractores>("SELECT * FROM infractores WHERE cedula LIKE @cedula ORDER BY id", new { cedula = cedula + "%" }).ToList();
            }
        }

        public async Task<int> Add(Infractores infractor)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Leaves id to the database. A repeated tipo_ident and cedula hits the unique key
                // that Procesa_Comp's ON CONFLICT depends on, so the insert fails.
                return connection.Execute(@"INSERT INTO infractores(tipo_ident,cedula,nombre,apellidos,direccion,tel,correo,ciudad)
                    VALUES (@tipo_ident,@cedula,@nombre,@apellidos,@direccion,@tel,@correo,@ciudad)", infractor);
            }
        }

        public async Task<int> EditInfractores(Infractores infractor)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Rewrites every column, including the key pair, of the row whose id matches; it
                // returns 0 when no row has that id.
                return connection.Execute(@"UPDATE infractores SET tipo_ident=@tipo_ident,cedula=@cedula,nombre=@nombre,apellidos=@apellidos,
                    direccion=@direccion,tel=@tel,correo=@correo,ciudad=@ciudad WHERE id=@id", infractor);
            }
        }
    }
}
