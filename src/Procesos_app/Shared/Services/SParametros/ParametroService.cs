/*
 * Reads and edits the parameter record and the process states, opening a new Npgsql connection per
 * call from the municipio-specific connection string. Estados_proc rows are edited individually by
 * id. Parametros is edited as one record selected by an explicit id. The lowest estados_proc id is
 * the state Procesa_Coactivo gives to new procesos.
 */
using Dapper;
using Npgsql;
using Procesos_app.Models;
using Procesos_app.Shared.Services.SDatabase;

namespace Procesos_app.Shared.Services.SParametros
{
    public interface IParametroService
    {
        Task<List<Estados_proc>> Getlist();
        Task<int> EditEstados(Estados_proc estado);
        Task<Parametros> GetParametroById(int id);
        Task<int> EditParametros(int id, Parametros parametros);
    }

    /// <summary>
    /// The parameter record and the process states, one Npgsql connection per method.
    /// </summary>
    public class ParametroService : IParametroService
    {
        private readonly IConnectionService _connectionService;

        public ParametroService(IConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        public async Task<List<Estados_proc>> Getlist()
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Ordered by id, so the first entry is the state new procesos start in.
                return connection.Query<Estados_proc>("SELECT * FROM estados_proc ORDER BY id").ToList();
            }
        }

        public async Task<int> EditEstados(Estados_proc estado)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Only nombre and porc change, so ids and their order stay fixed.
                return connection.Execute("UPDATE estados_proc SET nombre=@nombre,porc=@porc WHERE id=@id", estado);
            }
        }

        public async Task<Parametros> GetParametroById(int id)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Null when no row has that id.
                return connection.QueryFirstOrDefault<Parametros>("SELECT * FROM parametros WHERE id=@id", new { id });
            }
        }

        public async Task<int> EditParametros(int id, Parametros parametros)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Takes the model's properties as parameters; adding id afterward makes the
                // argument, not parametros.id, choose the row, e.g. EditParametros(1, p) with p.id
                // 0 updates row 1.
                var valores = new DynamicParameters(parametros);
                valores.Add("id", id);
                // The row's id itself is never changed, and a missing id updates nothing and
                // returns 0.
                return connection.Execute(@"UPDATE parametros SET nombre=@nombre,ciudad=@ciudad,dir=@dir,nit=@nit,correo=@correo,tel=@tel,
                    divipo=@divipo,vlr_recibo=@vlr_recibo,fin_nueva_ley=@fin_nueva_ley,fec_ini_interes=@fec_ini_interes,
                    fecha_nueva_ley=@fecha_Nueva_ley,cobra_adicional=@cobra_adicional,dias_persuasivo=@dias_persuasivo,
                    dias_coactivo=@dias_coactivo,dias_mdto=@dias_mdto,coactivo_man=@coactivo_man WHERE id=@id", valores);
            }
        }
    }
}
