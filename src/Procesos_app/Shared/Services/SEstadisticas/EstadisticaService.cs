/*
 * Runs read-only statistics queries against PostgreSQL and returns either a single count or a list
 * of name/value rows. Each method gets the DefaultConnectionTemplate connection string from
 * IConnectionService, opens its own NpgsqlConnection, runs one SQL statement through Dapper and
 * lets the using block dispose the connection. Sin_sancionar and Por_caducar count rows from the
 * num_sin_sancion() database function into Rcon. GetList, Coactivo_vig and Por_Infraccion map rows
 * onto Estadistica_Gen or Estadistica_coactivo by the column aliases nombre and valor. No state
 * carries over between calls beyond the injected services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Npgsql;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services.SDatabase;
using Procesos_app.Shared.Services.UserAccesor;

namespace Procesos_app.Shared.Services.SEstadisticas
{
    public class EstadisticaService : IestadisticaService
    {
        private readonly IConnectionService _connectionService;
        private readonly IConfiguration _configuration;
        private readonly AppDbContext _dbContext;
        private readonly IUserContextService _userContextService;


        public EstadisticaService(IConfiguration configuration, AppDbContext dbContext, IConnectionService connectionService, IUserContextService userContextService)
        {
          _connectionService = connectionService;
          _configuration = configuration;
          _dbContext = dbContext;
          _userContextService = userContextService;
        }



        /// <summary>
        /// Counts num_sin_sancion() rows whose pfecha_san is today or earlier. There is no await,
        /// so the query runs synchronously on the caller's thread and the returned task is already
        /// complete.
        /// </summary>
        public async Task<Rcon> Sin_sancionar(){
    
           string connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        
            Rcon response = new Rcon();

            using (var connection = new NpgsqlConnection(connectionString))
            {
                try
                {
                    connection.Open();
                    string sql = "select count(*) as num from num_sin_sancion() where pfecha_san<=current_date";

                    // count(*) always yields exactly one row, so FirstOrDefault gives an Rcon
                    // rather than null, with num 0 when nothing matches.
                    response = connection.Query<Rcon>(sql).FirstOrDefault();
                }
                 
                catch (NpgsqlException ex)
                {
                    
                    // Only Npgsql errors are wrapped here, and the original is kept as
                    // InnerException; any other exception passes up unchanged.
                    throw new Exception("Error al obtener los comparendos", ex);
                }

                finally
                {
                    connection.Close();
                }
            }
        
            return response;
        }

        public async Task<Rcon> Por_caducar(){
    
           string connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
        
            Rcon response = new Rcon();

            using (var connection = new NpgsqlConnection(connectionString))
            {
                try
                {
                    connection.Open();
                    // With pfecha_san as a date, current_date minus it gives whole days. A
                    // pfecha_san 331 days ago is counted, while one exactly 330 days ago is not.
                    string sql = "select count(*) as num from num_sin_sancion() where (current_date-pfecha_san)>330";

                    response = connection.Query<Rcon>(sql).FirstOrDefault();
                }
                 
                catch (NpgsqlException ex)
                {
                    
                    throw new Exception("Error al obtener los comparendos", ex);
                }

                finally
                {
                    connection.Close();
                }
            }
        
            return response;
        }

        public async Task<List<Estadistica_Gen>> GetList()
        {
            string connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
            var response = new List<Estadistica_Gen>();
 
            using (var con = new NpgsqlConnection(connectionString))
            { 
                
                try
                {
                    await con.OpenAsync();
						 
                    // Dapper maps by column name, so coactivos_estad() must return columns named
                    // nombre and valor; Dapper ignores any other columns.
                    var Sql = "SELECT * FROM coactivos_estad()";

                     var result = await con.QueryAsync<Estadistica_Gen>(Sql);
                       response = result.ToList();
                   
                   
                          
                }
                catch (Exception)
                {
                    // Any failure, including a connection error, becomes this message and the
                    // original exception is discarded. An empty result is not a failure and
                    // returns an empty list.
                    throw new Exception("no se encontraron coactivos");
                }

                return response;
            }
        }


        



        public async Task<List<Estadistica_coactivo>> Coactivo_vig()
        {
            string connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
            var response = new List<Estadistica_coactivo>();
 
            using (var con = new NpgsqlConnection(connectionString))
            { 
                
                try
                {
                    await con.OpenAsync();
						 
                    // The left join plus "p.comparendo is null" keeps only comparendos without a
                    // procesos row. The query then counts them per year from 2018 on, and group by
                    // 1 groups on that year. For example, a 2019 comparendo with no process adds 1
                    // to the 2019 row.
                    var Sql = @"select extract(year from fecha) as nombre,count(*) as valor
from comparendos c left join procesos p on (p.comparendo=c.comparendo)
where p.comparendo is null
and extract(year from fecha)>=2018
group by 1";

                     var result = await con.QueryAsync<Estadistica_coactivo>(Sql);
                       response = result.ToList();
                   
                   
                          
                }
                catch (Exception)
                {
                    // Same handling as GetList: every error is replaced by this message without
                    // the inner exception.
                    throw new Exception("no se encontraron coactivos");
                }

                return response;
            }
        }

        public async Task<List<Estadistica_Gen>> Por_Infraccion(DateTime pdesde,DateTime phasta)
        {
            string connectionString = _connectionService.GetConnectionString("DefaultConnectionTemplate");
         
            var response = new List<Estadistica_Gen>();
            using (var con = new NpgsqlConnection(connectionString))
            {
                try
                {
                    await con.OpenAsync();

               
         
                  // Both bounds are inclusive, and rows with estado 3 are left out. If fecha
                  // carries a time of day, a phasta at midnight excludes that day's later rows.
                  var Sql=@"select infraccion as nombre,count(*) as valor from comparendos where fecha>=@pdesde and fecha<=@phasta and estado<>3 group by infraccion";

                     // Dapper binds the anonymous object's pdesde and phasta to @pdesde and
                     // @phasta by name, keeping the dates out of the SQL text.
                     var result = await con.QueryAsync<Estadistica_Gen>(Sql, new { pdesde, phasta });                   
                    response = result.ToList();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error en GenerarAcuerdo: " + ex.Message);
                    // A bare throw rethrows after logging and keeps the original stack trace for
                    // the caller.
                    throw;
                }



                return response;
            }
        }

    }

    /// <summary>
    /// Receives the single count(*) value, which both counting queries alias as num.
    /// </summary>
    public class Rcon
    {
        public int num {get;set;}
    }

    /// <summary>
    /// Row type for Coactivo_vig, where nombre receives the extracted year and valor the count for
    /// that year.
    /// </summary>
    public class Estadistica_coactivo
    {
        public string nombre {get;set;}
        public int valor {get;set;}
    }
}
