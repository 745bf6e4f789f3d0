/*
 * Builds connection strings and storage paths by reading a named configuration entry and
 * substituting the municipio into it. Every data service and the file endpoint get their targets
 * this way, so the signed-in user's municipio selects the database and folder.
 */
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services.UserAccesor;

namespace Procesos_app.Shared.Services.SDatabase
{
    public interface IConnectionService
    {
        string GetConnectionString(string name);
        string GetStorageString(string name);
    }

    /// <summary>
    /// Fills the {municipio} placeholder of a configured template with the signed-in user's
    /// Municipio claim, or with MunicipioSingleton.Municipio when there is no claim.
    /// </summary>
    public class ConnectionService : IConnectionService
    {
        private readonly IConfiguration _configuration;
        private readonly IUserContextService _userContextService;

        public ConnectionService(IConfiguration configuration, IUserContextService userContextService)
        {
            _configuration = configuration;
            _userContextService = userContextService;
        }

        public string GetConnectionString(string name)
        {
            // Reads ConnectionStrings:name from configuration.
            return Municipio(_configuration.GetConnectionString(name));
        }

        public string GetStorageString(string name)
        {
            // Reads a top-level configuration key rather than a connection string.
            return Municipio(_configuration[name]);
        }

        private string Municipio(string template)
        {
            // The claim takes precedence over the shared fallback; e.g. "Database=tr_{municipio}"
            // with municipio "bello" gives "Database=tr_bello". A missing entry leaves template
            // null and Replace throws.
            return template.Replace("{municipio}", _userContextService.GetUserMunicipio() ?? MunicipioSingleton.Municipio);
        }
    }
}
