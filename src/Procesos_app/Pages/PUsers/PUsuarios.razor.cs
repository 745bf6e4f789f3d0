/*
 * Backs a Blazor page at /Usuariospage that lists, searches, creates and edits users and changes
 * or resets their passwords through IUserService, showing problems in Radzen alert dialogs. Access
 * is checked against the "APolicy" policy. GetAll gives a passing user up to eleven records, and
 * anyone else only their own record, found through the "UserId" claim. All the dialogs share one
 * record, userobj, while the mostrarModal and mostrarClave flags open and close them. MostrarModal
 * or EditarUsuarios must fill userobj before Agregar, Actualizar, Cambiar_Key or Resetear act on
 * it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Npgsql;
using Procesos_app.Models;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services.SUser;
using Radzen;
using System.Security.Claims;

namespace Procesos_app.Pages.PUsers
{
    [Route("/Usuariospage")]
    public partial class PUsuarios
    {

        [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject]
        private IAuthorizationService AuthorizationService { get; set; }
        /// <summary>
        /// Only the permission-denied alert in Agregar goes through this lowercase instance; every
        /// other alert uses DialogService.
        /// </summary>
        [Inject] private DialogService dialogService { get; set; }
        [Inject] private IUserService UsuariosServices { get; set; }
        [Inject]
        private DialogService DialogService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// This is the record bound to the modal. EditarUsuarios points it at a row of user_obj, so
        /// form edits change that row in place, while MostrarModal in create mode replaces it with
        /// a new object.
        /// </summary>
        Usuarios userobj = new Usuarios();
        /// <summary>
        /// The field is read once, when the component is constructed. MostrarModal compares it with
        /// "Predial_Pto_raltenor" to choose municipio 1 or 2.
        /// </summary>
        private string usermunicipio =MunicipioSingleton.Municipio;
        private bool mostrarModal;
        private bool mostrarClave;
        private string? buscarnit;
        /// <summary>
        /// Going by Cambiar_Key, nkey is the current password, nkey1 the new one and nkey2 its
        /// confirmation.
        /// </summary>
        private string? nkey1, nkey2, nkey;
        private bool esModoEditar;
        private IQueryable<Usuarios> data;
        /// <summary>
        /// GetAll and findbyname replace this list. It stays null if loading fails with a
        /// PostgresException during initialization.
        /// </summary>
        private List<Usuarios>? user_obj { get; set; }
        private bool isLoading = false;
        /// <summary>
        /// capturar sets this from the selector, and EditarUsuarios copies it from the record being
        /// edited.
        /// </summary>
        private int Rmun;
        /// <summary>
        /// Set to true only when the policy check at startup succeeds; nothing here sets it back to
        /// false.
        /// </summary>
        private bool userHasAccess = false;
        /// <summary>
        /// A PostgresException is logged and swallowed, so the page still renders. Any other
        /// exception is logged and rethrown.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                AuthenticationState authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                ClaimsPrincipal user = authState.User;
                // The check passes a null resource, so only the user's claims decide the policy
                // result.
                AuthorizationResult authorizationResult = await AuthorizationService.AuthorizeAsync(user, null, "APolicy");

                if (authorizationResult.Succeeded)
                {
                    userHasAccess = true;

                }
                await ShowLoading();
                user_obj = await GetAll();

            }
            catch (PostgresException ex)
            {
                Console.WriteLine("Error de PostgreSQL en OnInitializedAsync: " + ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error en OnInitializedAsync: " + ex.Message);
                throw;
            }
        
        }
        /// <summary>
        /// The policy check is repeated here because Agregar also calls this method to reload the
        /// list. Every failure path returns an empty list rather than null.
        /// </summary>
        private async Task<List<Usuarios>> GetAll()
        {
            List<Usuarios>? users = new List<Usuarios>(); ;
            try
            {
                AuthenticationState authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                ClaimsPrincipal user = authState.User;
                AuthorizationResult authorizationResult = await AuthorizationService.AuthorizeAsync(user, null, "APolicy");

                if (authorizationResult.Succeeded)
                {
                    users = await UsuariosServices.GetAll();
                    if (users != null && users.Any())
                    {
                        // Only the first eleven entries, in the order the service returns them,
                        // are kept. For example, 25 users give a list of 11.
                        return users.Take(11)
                        .ToList();
                    }
                    else
                    {
                        // Reached when the check passes but the service returns null or nothing,
                        // so execution ends at the empty-list return below.
                        Console.WriteLine("No se pudo obtener el ID de usuario del claim.");
                    }
                }
                else
                {
                    // Users who fail the check see only themselves. A missing or non-numeric claim
                    // skips the lookup and yields an empty list.
                    var userIdClaim = user.FindFirst("UserId")?.Value;

                    if (userIdClaim != null && int.TryParse(userIdClaim, out int userId))
                    {
                        Usuarios? usuario = await UsuariosServices.GetUserById(userId);
                        if (usuario != null)
                        {
                            return new List<Usuarios> { usuario };
                        }
                        else
                        {
                            Console.WriteLine($"No se encontró ningún usuario con ID: {userId}");
                        }
                    }
                }

            }
            catch (PostgresException ex)
            {
                Console.WriteLine("Error de PostgreSQL: " + ex.Message);
                await DialogService.Alert("Error al cargar los usuarios: " + ex.Message, "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                await DialogService.Alert("Error al cargar los usuarios: " + ex.Message, "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
            }

            return new List<Usuarios>();
        }
        /// <summary>
        /// The selected value is cast to string and parsed. "1" and "2" set both mun and municipio,
        /// and any other number leaves userobj unchanged. A non-numeric value makes int.Parse throw
        /// a FormatException.
        /// </summary>
        private async Task capturar(ChangeEventArgs e)
        {

            Rmun = int.Parse((string)e.Value);
            Console.WriteLine($"Rnum :{Rmun}");
            if (Rmun == 1)
            {
                userobj.mun = "Predial_Pto_raltenor";
                userobj.municipio = 1;
            }
            else if (Rmun == 2)
            {
                userobj.mun = "Predial_Wellemex";
                userobj.municipio = 2;
            }


        }
        /// <summary>
        /// The flag is true only across the single Task.Yield, so it is false again once this
        /// method returns.
        /// </summary>
        private async Task ShowLoading()
        {
            isLoading = true;
            await Task.Yield();
            isLoading = false;
        }
        /// <summary>
        /// Only alerts when the typed key does not match the stored hash in userobj.clave. An empty
        /// nkey skips the check, and no state changes.
        /// </summary>
        private async Task Valida_key()
        {
            if (!string.IsNullOrEmpty(nkey))
            {
                var Verify_Pass = UsuariosServices.ValidatePasswordHash(nkey, userobj.clave);
                if (!Verify_Pass)
                {
                    await DialogService.Alert("Clave Incorrecta,", "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                }
            }
        }
        /// <summary>
        /// Unlike GetAll, the search result is not cut to eleven entries, and no results give an
        /// empty list instead of null.
        /// </summary>
        private async Task findbyname()
        {
            List<Usuarios>? usuariosPorNombre = await UsuariosServices.GetUserByName(buscarnit);

            if (usuariosPorNombre != null && usuariosPorNombre.Count > 0)
            {

                user_obj = usuariosPorNombre;
            }
            else
            {
                user_obj = new List<Usuarios>();
                Console.WriteLine("No se encontraron resultados.");
            }
        }
        /// <summary>
        /// The same instance as the list row is kept, and Rmun is synced so the selector shows the
        /// record's municipio.
        /// </summary>
        private void EditarUsuarios(Usuarios usuarios)
        {
            userobj = usuarios;
            Rmun = userobj.municipio;
            esModoEditar = true;
            mostrarModal = true;
        }
        /// <summary>
        /// The password panel opens only for an existing record, never in create mode.
        /// </summary>
        private void Cambia_key()
        {
            if (esModoEditar)
            {

                mostrarClave = true;

            }

        }
        /// <summary>
        /// The service receives userobj, not the parameter. A positive result re-renders once with
        /// the modal open, then clears the flag so the next render closes it. Zero or less is only
        /// logged, and the modal stays open.
        /// </summary>
        private async Task Actualizar(Usuarios usuarios)
        {
            int result = await UsuariosServices.EditUsuarios(userobj);

            if (result > 0)
            {
                mostrarModal = true;
                StateHasChanged();
                mostrarModal = false;

            }

            else
            {
                Console.WriteLine("Error al actualizar el infractor.");
            }
        }
        private async Task Agregar()
        {
            AuthenticationState authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
            ClaimsPrincipal user = authState.User;
            AuthorizationResult authorizationResult = await AuthorizationService.AuthorizeAsync(user, null, "APolicy");

            if (authorizationResult.Succeeded)
            {
                try
                {
                    // nombre and login are required. An empty value shows an alert and stops
                    // before any service call.
                    if (string.IsNullOrEmpty(userobj.nombre) || string.IsNullOrEmpty(userobj.login) )
                    {
                        await DialogService.Alert("Debes llenar los datos.", "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                        return;
                    }
                    if (!string.IsNullOrEmpty(MunicipioSingleton.Municipio))
                    {
                        // The ??= operator fills mun only when it is null, so a value already set
                        // by capturar, for example "Predial_Wellemex", is kept.
                        userobj.mun ??= MunicipioSingleton.Municipio.Trim();

                        Console.WriteLine($"municipio int : {userobj.municipio}");
                        Console.WriteLine("Municipio asignado a userobj.mun: " + userobj.mun);
                    }
                    else
                    {
                        // Thrown inside the try, so the catch below turns it into an alert.
                        throw new InvalidOperationException("El municipio no puede ser nulo o vacío.");
                    }
                    userobj.usuario_creo = user.Identity.Name;
                    // The returned count is not examined; the list is reloaded and the modal
                    // closed either way.
                    int result = await UsuariosServices.Add(userobj);

                    user_obj = await GetAll();
                    mostrarModal = false;
                    this.StateHasChanged();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error al agregar el usuario: " + ex.Message);
                    await DialogService.Alert("Error al agregar el usuario: " + ex.Message, "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                }
            }
            else
            {
                await dialogService.Alert("No tienes permisos para agregar usuarios", "Permisos Insuficientes");
            }
        }

        /// <summary>
        /// Checks run in order: both fields filled, current key verified against the stored hash,
        /// then new key equal to its confirmation. Each failed check alerts and returns before the
        /// service is called.
        /// </summary>
        private async Task Cambiar_Key()
        {
            if (esModoEditar)
            {
                if (string.IsNullOrEmpty(nkey) || string.IsNullOrEmpty(nkey1)) { await DialogService.Alert("Digite La Clave,", "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" }); return; }
                var Verify_Pass = UsuariosServices.ValidatePasswordHash(nkey, userobj.clave);
                if (!Verify_Pass)
                {
                    await DialogService.Alert("Clave Incorrecta,", "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                    return;
                }
                if (nkey1 != nkey2)
                {
                    await DialogService.Alert("Las Contraseñas No Concuerdan,", "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                    return;
                }

                // A result of zero means the password was not changed.
                var rest_Key = await UsuariosServices.Change_key(userobj.id, nkey1);
                if (rest_Key == 0) { await DialogService.Alert("La Contraseña No Fue Cambiada,", "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" }); return; }
                // The hash is reloaded so later Valida_key or Cambiar_Key calls compare against
                // the new password.
                userobj.clave = (await UsuariosServices.GetUserById(userobj.id))?.clave;
                await DialogService.Alert("Contraseña Cambiada,", "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                mostrarClave = false;

            }
        }
        /// <summary>
        /// Works only in edit mode and only after the user confirms. The reset result is not
        /// examined, the stored hash is reloaded, and the modal closes.
        /// </summary>
        private async Task Resetear()
        {
            if (esModoEditar)
            {
                var confirmResult = await DialogService.Confirm("Esta seguro..?", "Resetear Clave Usuario", new ConfirmOptions { OkButtonText = "Si", CancelButtonText = "No" });

                // Confirm returns a nullable bool, so a dismissed dialog (null) counts as No.
                if (confirmResult == true)
                {

                    int result_reset = await UsuariosServices.Reset_key(userobj.id);
                    userobj.clave = (await UsuariosServices.GetUserById(userobj.id))?.clave;
                    mostrarModal = false;

                }
            }
        }

        /// <summary>
        /// Create mode, or a null userobj, starts a new record with nivel 1 and habilitado set.
        /// municipio is 1 when usermunicipio equals "Predial_Pto_raltenor" and 2 for any other
        /// value, null included. Edit mode keeps the current record.
        /// </summary>
        public void MostrarModal(bool modoEditar)
        {
            mostrarModal = true;
            esModoEditar = modoEditar;
            if (!esModoEditar || userobj == null)
            {
                userobj = new Usuarios();
                userobj.nivel = 1;
                if (usermunicipio == "Predial_Pto_raltenor")
                {
                    userobj.municipio = 1;
                }
                else
                {
                    userobj.municipio = 2;
                }
                userobj.habilitado = true;

            }
        }
        /// <summary>
        /// Closes only the password panel and leaves the main modal open.
        /// </summary>
        private void CerrarModalx() { mostrarClave = false; }
        private void CerrarModal() { mostrarModal = false; }

    }
}
