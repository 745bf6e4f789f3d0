/*
 * Contract that Program registers with EstadisticaService for the Rcon counts, general lists,
 * coactivo statistics and per-infraction totals over a date range.
 */
using Procesos_app.Shared.Models;

namespace Procesos_app.Shared.Services.SEstadisticas
{
    public interface IestadisticaService
    {
        Task<Rcon> Sin_sancionar();
        Task<Rcon> Por_caducar();
        Task<List<Estadistica_Gen>> GetList();
        Task<List<Estadistica_coactivo>> Coactivo_vig();
        Task<List<Estadistica_Gen>> Por_Infraccion(DateTime pdesde, DateTime phasta);
    }
}
