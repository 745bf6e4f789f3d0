/*
 * Reads and creates persuasive-collection notices in PostgreSQL through Dapper, and each method
 * opens its own connection. Both methods append the condition from CoactivoService.Filtro(opcion)
 * to their SQL and pass the same parameter object, so the chosen option decides which of pcomp,
 * desde, hasta, vig and tran the query uses. GetList reads notices with their fine and offender,
 * and Procesa_Per inserts one new batch.
 */
using Dapper;
using Npgsql;
using Procesos_app.Models;
using Procesos_app.Shared.Services.SCoactivos;
using Procesos_app.Shared.Services.SDatabase;

namespace Procesos_app.Shared.Services.Spersuasivo
{
    public interface IPersuasivoService
    {
        Task<List<Persuasivos>> GetList(int opcion, string pcomp, DateTime desde, DateTime hasta, int vig, int tran);
        Task<int> Procesa_Per(int opcion, string pcomp, DateTime desde, DateTime hasta, int vig, int tran);
    }

    /// <summary>
    /// Persuasive collection: notices for pending fines, made in numbered batches (transaccion).
    /// The filter options are those of CoactivoService.Filtro.
    /// </summary>
    public class PersuasivoService : IPersuasivoService
    {
        private readonly IConnectionService _connectionService;

        public PersuasivoService(IConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        public async Task<List<Persuasivos>> GetList(int opcion, string pcomp, DateTime desde, DateTime hasta, int vig, int tran)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // The LEFT JOIN keeps a notice whose offender has no infractores row, with null
                // name, address and phone columns; the offender is matched on document number and
                // type together.
                var sql = @"SELECT p.id,p.comparendo,c.cedula,p.fecha,s_nulo(x.apellidos)||' '||s_nulo(x.nombre) AS nombres,c.infraccion,
                    x.direccion AS dir,x.tel,c.valor,x.ciudad,p.fecven
                    FROM persuasivos p JOIN comparendos c ON (c.comparendo=p.comparendo)
                    LEFT JOIN infractores x ON (x.cedula=c.cedula AND x.tipo_ident=c.tipo_id)
                    WHERE " + CoactivoService.Filtro(opcion) + " ORDER BY p.id";
                return connection.Query<Persuasivos>(sql, new { pcomp, desde, hasta, vig, tran }).ToList();
            }
        }

        /// <summary>
        /// One notice for each pending fine that matches and has none yet, all under one new
        /// transaction number, due parametros.dias_persuasivo days from today.
        /// </summary>
        public async Task<int> Procesa_Per(int opcion, string pcomp, DateTime desde, DateTime hasta, int vig, int tran)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // The transaccion subquery is uncorrelated, so PostgreSQL computes it once and
                // every inserted row shares one number: with batch 1 present, C1, C2 and C6 all
                // get 2 in the tests. estado=1 leaves paid fines out, and NOT EXISTS leaves out
                // fines that already have a notice.
                var sql = @"INSERT INTO persuasivos(comparendo,fecha,fecven,transaccion)
                    SELECT c.comparendo,current_date,current_date+(SELECT dias_persuasivo FROM parametros WHERE id=1),
                    (SELECT coalesce(max(transaccion),0)+1 FROM persuasivos)
                    FROM comparendos c WHERE c.estado=1 AND NOT EXISTS (SELECT 1 FROM persuasivos p WHERE p.comparendo=c.comparendo)
                    AND " + CoactivoService.Filtro(opcion);
                // Returns the count of inserted rows, which is 0 when nothing matched.
                return connection.Execute(sql, new { pcomp, desde, hasta, vig, tran });
            }
        }
    }
}
