/*
 * Reads the "Municipio" claim of the current request's user through IHttpContextAccessor, for
 * services that receive IUserContextService.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
namespace Procesos_app.Shared.Services.UserAccesor
{

    public class UserContextService : IUserContextService
    {

        private readonly IHttpContextAccessor _httpContextAccessor;


        public UserContextService(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }
        public string? GetUserMunicipio()
        {
            // The null-conditional chain returns null when there is no HttpContext, no user or no
            // such claim; if several claims share the type, FindFirst takes the first.
            return _httpContextAccessor.HttpContext?.User?.FindFirst("Municipio")?.Value;
        }

       
    }
}
