/*
 * Reads and changes PostgreSQL tables (comparendos, infractores, agentes, documentos, procesos)
 * through Dapper over Npgsql. Each method resolves the "DefaultConnectionTemplate" string through
 * IConnectionService, opens a fresh connection, runs one SQL statement and closes the connection
 * in finally. No data is kept between calls; the only state is the injected services, so calls can
 * come in any order. Lookups by cedula match on a prefix, and lookups by comparendo match exactly.
 * Failures reach the caller as exceptions rather than empty results.
 */
using Dapper;
using Microsoft.AspNetCore.Builder.Extensions;
using Npgsql;
using Microsoft.EntityFrameworkCore;
using Radzen;
using Procesos_app.Shared.Models;
using Procesos_app.Models;
using Procesos_app.Shared.Services.SDatabase;
using System.Runtime.Versioning;
using Procesos_app.Shared.Services.UserAccesor;

namespace Procesos_app.Shared.Services
{
      public class ComparendoService: IComparendoService
    {
    /// <summary>
    /// Supplies the connection string that every method here asks for by the same name.
    /// </summary>
    private readonly IConnectionService _connectionService;
    private readonly IConfiguration _configuration;
    private readonly AppDbContext _dbContext;
    private readonly IUserContextService _userContextService;

    public ComparendoService(IConfiguration configuration, AppDbContext dbContext, IConnectionService connectionService, IUserContextService userContextService)
    {
    _connectionService = connectionService;
     _configuration  = configuration;
    _dbContext =  dbContext;
    _userContextService = userContextService;

    }

     /// <summary>
     /// The inner join drops comparendos with no infractor matching both cedula and tipo_ident. The
     /// left join keeps those without an agent, leaving nagente null. LIMIT 10 has no ORDER BY, so
     /// the database picks which ten rows come back.
     /// </summary>
     public async Task<List<Comparendos>> GetAll()
    {
        var connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        List<Comparendos> comparendosList = new List<Comparendos>();

        using (var connection = new NpgsqlConnection(connectionString))
        {
            try
            {
                await connection.OpenAsync();
                var sql = @"SELECT c.*,x.apellidos||' '||x.nombre as nombre_inf,a.nombre as nagente FROM comparendos c inner join infractores x on (x.cedula=c.cedula and x.tipo_ident=c.tipo_id) left join agentes a on (a.placa=c.agente) limit 10";
                comparendosList = connection.Query<Comparendos>(sql).ToList();
                return comparendosList;
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is logged and wrapped here; any other exception propagates
                // unchanged.
                Console.WriteLine("Ocurrió un error al obtener los comparendos: " + ex.Message);
                throw new Exception("Error al obtener los comparendos", ex);
            }
            finally
            {
                connection.Close();
            }
        }
       
        
    }


      /// <summary>
      /// Prefix search: pcedula "123" becomes "123%", which matches "123" and "12345". An empty
      /// pcedula becomes "%" and returns every comparendo with a non-null cedula, with no limit. A
      /// % or _ inside pcedula also acts as a LIKE wildcard.
      /// </summary>
      public async Task<List<ComparendoInfo>> GetInfoComparendo(string pcedula)
    {
        var connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        List<ComparendoInfo> comparendosList = new List<ComparendoInfo>();

        using (var connection = new NpgsqlConnection(connectionString))
        {
            try
            {
                 connection.Open();
                    // The left join keeps comparendos that have no matching infractor, so nombre
                    // is built from nulls for them.
                    var sql = "SELECT c.comparendo,c.fecha,c.valor,c.estado,c.infraccion,s_nulo(t.apellidos)||' '||s_nulo(t.nombre)  as nombre "
                        +" FROM comparendos c left join infractores t on (t.cedula=c.cedula and t.tipo_ident=c.tipo_id) WHERE c.cedula like  @cedula";
                    var resultado = await connection.QueryAsync<ComparendoInfo>(sql, new { cedula = pcedula + "%" }); ;
                    comparendosList = resultado.ToList();

                return comparendosList;

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                connection.Close();
           }
        }
    }


     /// <summary>
     /// QueryFirstOrDefaultAsync replaces the initial empty object, so an unknown comp yields null
     /// rather than a blank Comparendos. If several rows match, only the first is returned.
     /// </summary>
     public async Task<Comparendos> GetMultasByComp(string comp)
    {
        var connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        Comparendos comparendosList = new Comparendos();

        using (var connection = new NpgsqlConnection(connectionString))
        {
            try
            {
                await connection.OpenAsync();
                // The interpolated string has no holes; comp still reaches the database as the
                // @comp parameter.
                var sql = $"SELECT c.*,i.nombre as ninfraccion,t.nombre as ntipo_id,s_nulo(x.apellidos)||' '||s_nulo(x.nombre)  as nombre_inf "
                    +" FROM comparendos c left join infractores x on (x.cedula=c.cedula and x.tipo_ident=c.tipo_id) "
                    +" left join tipos_ident t on (t.id=c.tipo_id) left join infracciones i on (i.codigo=c.infraccion) "
                    +" WHERE c.comparendo = @comp";
                comparendosList = await connection.QueryFirstOrDefaultAsync<Comparendos>(sql, new { comp });

            }
            catch (Exception e)
            {
                Console.WriteLine("Error en consulta Liquidacion: "+e.Message);
                // A bare throw rethrows the logged exception with its original stack trace.
                throw;
            }
            finally
            {
                connection.Close();
            }
        }
        return comparendosList;
    }


     /// <summary>
     /// Same prefix match as GetInfoComparendo, but the inner join keeps only comparendos with a
     /// matching infractor, and at most 15 rows are returned.
     /// </summary>
     public async Task<List<Comparendos>> GetComparendosByCedula(string cedula)
    {
        var connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        List<Comparendos> comparendosList = new List<Comparendos>();

        using (var connection = new NpgsqlConnection(connectionString))
        {
            try
            {
                await connection.OpenAsync();
                var sql = $"SELECT c.*,s_nulo(x.apellidos)||' '||s_nulo(x.nombre) as nombre_inf FROM comparendos c inner join infractores x on (x.cedula=c.cedula and x.tipo_ident=c.tipo_id) where c.cedula like @cedula limit 15";
                comparendosList = connection.Query<Comparendos>(sql, new { cedula = cedula + "%" }).ToList();
                return comparendosList;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                connection.Close();
            }
        }
       
    }

    /// <summary>
    /// Reads the rows of the database function muestra_pdfs, mapping its columns by name onto
    /// Documentos. Although the type is nullable, this path returns a list, possibly empty, or
    /// throws.
    /// </summary>
    public async Task<List<Documentos>?> GetPdfsByComp(string comp)
    {
        var connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        List<Documentos>? pdfsList = new List<Documentos>();

        using (var connection = new NpgsqlConnection(connectionString))
        {
            try
            {
                await connection.OpenAsync();
                var sql = @"select * from muestra_pdfs(@comp)";
                pdfsList = connection.Query<Documentos>(sql, new { comp }).ToList();

                return pdfsList;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                connection.Close();
            }
        }
    }

    /// <summary>
    /// Returns the number of deleted rows: 0 when no documento has this id. Because id is an int,
    /// the concatenated SQL can only contain digits and an optional minus sign after the equals
    /// sign.
    /// </summary>
    public async Task<int> DeleteDocs(int id)
    {
        var connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        int rowsEliminadas = 0;
        using (var connection = new NpgsqlConnection(connectionString))
        {
            try
            {
                connection.Open();
                var sql = "DELETE FROM documentos WHERE id =" + id;
                rowsEliminadas = connection.Execute(sql);

                return rowsEliminadas;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                connection.Close();
            }
        }
    }

   public async Task<int> Add_Docs(Documentos docs_obj)
    {
        var connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        int rowsAdded = 0;
        using (var connection = new NpgsqlConnection(connectionString))
        {
            try
            {
                connection.Open();
                var sql = "INSERT INTO documentos(comparendo,nombre,fecha,archivo) values (@comparendo,@nombre,@fecha,@archivo);";
                rowsAdded = connection.Execute(sql, docs_obj);
              
                return rowsAdded;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                connection.Close();
            }
        }
    }

     /// <summary>
     /// The inner join leaves out procesos whose estado has no row in estados_proc. An unknown comp
     /// gives an empty list, not null.
     /// </summary>
     public async Task<List<Procesos>> GetCoactivo(string comp)
    {
        var connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        List<Procesos> procesosList = new List<Procesos>();

        using (var connection = new NpgsqlConnection(connectionString))
        {
            try
            {
                await connection.OpenAsync();
                var sql = $"SELECT p.*,e.nombre as nestado FROM procesos p inner join estados_proc e on (e.id=p.estado) WHERE p.comparendo = @comp";
                procesosList = connection.Query<Procesos>(sql, new { comp }).ToList();
                
                return procesosList;

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                connection.Close();
            }
        }

    }

     
    }    

}
