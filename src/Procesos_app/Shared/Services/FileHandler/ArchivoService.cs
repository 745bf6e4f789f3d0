/*
 * Lists stored documents for a name prefix, resolving the folder per user through
 * ConnectionService.
 */
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services.SDatabase;

namespace Procesos_app.Shared.Services.FileHandler
{
    public interface IArchivoService
    {
        Task<List<Archivo>> GetFiles(string nombre);
    }

    /// <summary>
    /// The files of the storage folder (FileStorageTemplate) whose name is or starts with nombre.
    /// </summary>
    public class ArchivoService : IArchivoService
    {
        private readonly IConnectionService _connectionService;

        public ArchivoService(IConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        public async Task<List<Archivo>> GetFiles(string nombre)
        {
            string carpeta = _connectionService.GetStorageString("FileStorageTemplate").Trim();
            // A missing folder yields an empty list rather than letting Directory.GetFiles throw.
            if (!Directory.Exists(carpeta))
            {
                return new List<Archivo>();
            }
            // Pattern nombre + "*", e.g. "A12" matches "A12.pdf" and "A123.pdf"; wildcards typed
            // in nombre are honored too.
            return Directory.GetFiles(carpeta, nombre + "*")
                .Select(ruta => new Archivo { Name = Path.GetFileName(ruta), Ruta = Path.GetFullPath(ruta) })
                .ToList();
        }
    }
}
