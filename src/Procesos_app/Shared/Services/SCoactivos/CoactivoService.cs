using Dapper;
using Npgsql;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services.SDatabase;

namespace Procesos_app.Shared.Services.SCoactivos
{
    public interface ICoactivosService
    {
        Task<List<Coactivos>> GetList(int opcion, string pcomp, DateTime desde, DateTime hasta, int vig, int tran);
        Task<List<Transac_Report>> GetListtran(string tipo, int estado);
        Task<int> Procesa_Coactivo(int opcion, string pcomp, DateTime desde, DateTime hasta, int vig, int tran);
    }

    /// <summary>
    /// Coercive collection: the procesos of the fines that match a filter, and the batches of
    /// persuasive notices they are chosen from.
    /// </summary>
    public class CoactivoService : ICoactivosService
    {
        private readonly IConnectionService _connectionService;

        public CoactivoService(IConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        /// <summary>
        /// The condition on the fine c for a filter option: 0 all, 1 comparendo = pcomp, 2 year of
        /// the fine = vig, 3 fine date between desde and hasta, 4 the fine's notice is in batch tran.
        /// </summary>
        public static string Filtro(int opcion)
        {
            switch (opcion)
            {
                case 1: return "c.comparendo=trim(@pcomp)";
                case 2: return "extract(year from c.fecha)=@vig";
                case 3: return "c.fecha BETWEEN @desde::date AND @hasta::date";
                case 4: return "c.comparendo IN (SELECT comparendo FROM persuasivos WHERE transaccion=@tran)";
                default: return "true";
            }
        }

        public async Task<List<Coactivos>> GetList(int opcion, string pcomp, DateTime desde, DateTime hasta, int vig, int tran)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                var sql = @"SELECT p.id,c.comparendo,c.fecha AS fecha_comp,c.cedula,s_nulo(x.apellidos)||' '||s_nulo(x.nombre) AS nombres,
                    c.infraccion,p.fecha_mdto,c.valor
                    FROM procesos p JOIN comparendos c ON (c.comparendo=p.comparendo)
                    LEFT JOIN infractores x ON (x.cedula=c.cedula AND x.tipo_ident=c.tipo_id)
                    WHERE " + Filtro(opcion) + " ORDER BY p.id";
                return connection.Query<Coactivos>(sql, new { pcomp, desde, hasta, vig, tran }).ToList();
            }
        }

        /// <summary>
        /// tipo "P": the batches of persuasive notices, each with its date and how many of its
        /// fines have comparendo estado = estado.
        /// </summary>
        public async Task<List<Transac_Report>> GetListtran(string tipo, int estado)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                var sql = @"SELECT p.transaccion,min(p.fecha) AS fecha,count(*) FILTER (WHERE c.estado=@estado) AS No
                    FROM persuasivos p JOIN comparendos c ON (c.comparendo=p.comparendo)
                    GROUP BY p.transaccion ORDER BY p.transaccion";
                return connection.Query<Transac_Report>(sql, new { estado }).ToList();
            }
        }

        /// <summary>
        /// Opens a proceso, in the first state and with today's mandamiento, for each pending fine
        /// that matches and has none yet; its id is also its resolucion and expediente.
        /// </summary>
        public async Task<int> Procesa_Coactivo(int opcion, string pcomp, DateTime desde, DateTime hasta, int vig, int tran)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                var sql = @"WITH n AS (SELECT nextval(pg_get_serial_sequence('procesos','id')) AS id,c.comparendo FROM comparendos c
                        WHERE c.estado=1 AND NOT EXISTS (SELECT 1 FROM procesos p WHERE p.comparendo=c.comparendo) AND " + Filtro(opcion) + @")
                    INSERT INTO procesos(id,comparendo,fecha_mdto,estado,resolucion,expediente,fecha_proc)
                    SELECT id,comparendo,current_date,(SELECT min(id) FROM estados_proc),id::text,id::text,current_date FROM n";
                return connection.Execute(sql, new { pcomp, desde, hasta, vig, tran });
            }
        }
    }
}
