/*
 * Contract that Program registers with ComparendoService for reading fines, joined info by cedula,
 * their documents and their procesos.
 */
using Procesos_app.Models;
using Procesos_app.Shared.Models;

namespace Procesos_app.Shared.Services
{
    public interface IComparendoService
    {
        Task<List<Comparendos>> GetAll();
        Task<List<ComparendoInfo>> GetInfoComparendo(string pcedula);
        Task<Comparendos> GetMultasByComp(string comp);
        Task<List<Comparendos>> GetComparendosByCedula(string cedula);
        Task<List<Documentos>?> GetPdfsByComp(string comp);
        Task<int> DeleteDocs(int id);
        Task<int> Add_Docs(Documentos docs_obj);
        Task<List<Procesos>> GetCoactivo(string comp);
    }
}
