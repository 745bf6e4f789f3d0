/*
 * Gives the current user's municipality, which may be null.
 */
namespace Procesos_app.Shared.Services.UserAccesor
{
    public interface IUserContextService
    {
        string? GetUserMunicipio();
    }
}
