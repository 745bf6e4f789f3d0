/*
 * Loads imported fines and payments into staging tables, then moves them into the live tables. The
 * expected order is to clear staging with DeleteAll or DeleteRec, add one row per call with Add or
 * Addrec, review with GetList or GetListRec, and then run Procesa_Comp or Procesa_Rec. Every
 * method opens its own connection from DefaultConnectionTemplate, so the municipio in effect at
 * call time chooses the database. Only Procesa_Comp groups its statements in a transaction.
 */
using Dapper;
using Npgsql;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services.SDatabase;

namespace Procesos_app.Shared.Services.SImportados
{
    public interface IimportadosService
    {
        Task<int> DeleteAll();
        Task<int> Add(Importados importado);
        Task<List<Importados>> GetList();
        Task<int> DeleteRec();
        Task<int> Addrec(Recaudo_Externo recaudo);
        Task<List<Recaudo_Externo>> GetListRec();
        Task<int> Procesa_Comp(int id);
        Task<int> Procesa_Rec(int id);
    }

    /// <summary>
    /// Staging of imported fines (importados) and payments (recaudo_externo), and their
    /// processing into infractores and comparendos. The bodies run synchronously, so a call that
    /// is not awaited has finished when it returns.
    /// </summary>
    public class ImportadosService : IimportadosService
    {
        private readonly IConnectionService _connectionService;

        public ImportadosService(IConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        /// <summary>
        /// Returns a new, unopened connection; Dapper opens and closes a closed connection around
        /// each call.
        /// </summary>
        private NpgsqlConnection Conexion()
        {
            return new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate"));
        }

        /// <summary>
        /// INSERT of every property but id into the table of the same name as the model.
        /// </summary>
        private static string Insert<T>(string tabla)
        {
            // Column names come from reflection, so every public property must exist as a column.
            // E.g. Recaudo_Externo gives INSERT INTO
            // recaudo_externo(comparendo,infractor,fecha,...) VALUES
            // (@comparendo,@infractor,@fecha,...), which Dapper binds from the object's
            // properties.
            var columnas = typeof(T).GetProperties().Select(p => p.Name).Where(n => n != "id").ToList();
            return $"INSERT INTO {tabla}({string.Join(",", columnas)}) VALUES ({string.Join(",", columnas.Select(c => "@" + c))})";
        }

        public async Task<int> DeleteAll()
        {
            using (var connection = Conexion())
            {
                // Removes every staged fine with no filter and returns how many were removed.
                return connection.Execute("DELETE FROM importados");
            }
        }

        public async Task<int> Add(Importados importado)
        {
            using (var connection = Conexion())
            {
                // Inserts one staged row per call.
                return connection.Execute(Insert<Importados>("importados"), importado);
            }
        }

        public async Task<List<Importados>> GetList()
        {
            using (var connection = Conexion())
            {
                return connection.Query<Importados>("SELECT * FROM importados ORDER BY id").ToList();
            }
        }

        public async Task<int> DeleteRec()
        {
            using (var connection = Conexion())
            {
                return connection.Execute("DELETE FROM recaudo_externo");
            }
        }

        public async Task<int> Addrec(Recaudo_Externo recaudo)
        {
            using (var connection = Conexion())
            {
                return connection.Execute(Insert<Recaudo_Externo>("recaudo_externo"), recaudo);
            }
        }

        public async Task<List<Recaudo_Externo>> GetListRec()
        {
            using (var connection = Conexion())
            {
                return connection.Query<Recaudo_Externo>("SELECT * FROM recaudo_externo ORDER BY id").ToList();
            }
        }

        /// <summary>
        /// Stores the staged offenders and fines, inserting new ones and updating those already
        /// there. The fine's valor adds valor_adic when parametros(id).cobra_adicional; entidad is 2
        /// (Polca) for polca rows, else 1 (agentes).
        /// </summary>
        public async Task<int> Procesa_Comp(int id)
        {
            using (var connection = Conexion())
            {
                // Opened explicitly because BeginTransaction needs an open connection.
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // DISTINCT ON with id DESC keeps the latest staged row per offender, e.g. ids
                    // 5 and 9 for the same cedula keep row 9. One upsert cannot update the same
                    // target row twice in one statement, so duplicates must be removed first.
                    // Staging columns nombres, dir and email map to nombre, direccion and correo.
                    connection.Execute(@"INSERT INTO infractores(tipo_ident,cedula,nombre,apellidos,direccion,tel,correo,ciudad)
                        SELECT DISTINCT ON (tipo_id,cedula) tipo_id,cedula,nombres,apellidos,dir,tel,email,ciudad
                        FROM importados ORDER BY tipo_id,cedula,id DESC
                        ON CONFLICT (tipo_ident,cedula) DO UPDATE SET nombre=excluded.nombre,apellidos=excluded.apellidos,
                        direccion=excluded.direccion,tel=excluded.tel,correo=excluded.correo,ciudad=excluded.ciudad", transaction: transaction);
                    // Same latest-row-per-comparendo rule. Valor 100000 with valor_adic 5000
                    // stores 105000 when cobra_adicional is true and 100000 otherwise. If
                    // parametros has no row with @id, the join produces nothing, so no fines are
                    // stored while offenders are still upserted.
                    int filas = connection.Execute(@"INSERT INTO comparendos(comparendo,fecha,hora,lugar,cedula,tipo_id,placa,infraccion,valor,estado,agente,entidad,fecha_notif,fotomulta)
                        SELECT DISTINCT ON (i.comparendo) i.comparendo,i.fecha,i.hora,i.lugar,i.cedula,i.tipo_id,i.placa,i.infraccion,
                        i.valor+CASE WHEN p.cobra_adicional THEN i.valor_adic ELSE 0 END,i.estado,i.placa_agente,
                        CASE WHEN i.polca THEN 2 ELSE 1 END,CASE WHEN i.fecha_not>'0001-01-01' THEN i.fecha_not END,i.fotomulta
                        FROM importados i JOIN parametros p ON p.id=@id ORDER BY i.comparendo,i.id DESC
                        ON CONFLICT (comparendo) DO UPDATE SET fecha=excluded.fecha,hora=excluded.hora,lugar=excluded.lugar,
                        cedula=excluded.cedula,tipo_id=excluded.tipo_id,placa=excluded.placa,infraccion=excluded.infraccion,
                        valor=excluded.valor,estado=excluded.estado,agente=excluded.agente,entidad=excluded.entidad,
                        fecha_notif=excluded.fecha_notif,fotomulta=excluded.fotomulta", new { id }, transaction);
                    // If either statement throws, disposing the uncommitted transaction rolls both
                    // back.
                    transaction.Commit();
                    // Counts inserted plus updated fines only; the offender upsert's count is not
                    // included.
                    return filas;
                }
            }
        }

        /// <summary>
        /// The fines named in the staged payments become estado 2 (pagado).
        /// </summary>
        public async Task<int> Procesa_Rec(int id)
        {
            using (var connection = Conexion())
            {
                // Every fine named in staging is marked, whatever the amounts; one already at 2 is
                // counted again, and rows with a null comparendo match nothing.
                return connection.Execute(@"UPDATE comparendos SET estado=2
                    WHERE comparendo IN (SELECT comparendo FROM recaudo_externo)");
            }
        }
    }
}
