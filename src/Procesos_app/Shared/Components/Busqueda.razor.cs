/*
 * Dialog component that looks up ComparendoInfo records for the cedula typed into pcedula and
 * hands the chosen comparendo to the shared BusquedaService. ComparendoByCedula replaces
 * comparendosinfo with the service result. EnviarDatos reads selectedComparendo, which this code
 * only starts as an empty list. When a selection is present, it stores the first item's Comparendo
 * value in BusquedaService and then closes the dialog. The value therefore leaves through the
 * service, not through the dialog result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services;
using Radzen;
using System.Net.Mail;
using System.Net;
using System.Numerics;
using System.Security.Principal;
using Radzen.Blazor;
using System.Security.Claims;
using static System.Net.WebRequestMethods;
using Microsoft.JSInterop;
using System.Linq;
using Procesos_app.Shared.Components.ComponentServices.BusquedaService;
using System.Threading.Tasks;

namespace Procesos_app.Shared.Components
{
    public partial class Busqueda
    {
        private string? pcedula;

        [Inject]
        private IComparendoService? comparendoService { get; set; }
        [Inject]
        private DialogService? dialogService { get; set; }
        [Inject]
        private NavigationManager? navigationManager { get; set; }

        [Inject]
        private BusquedaService? busquedaService { get; set; }
        private IEnumerable<ComparendoInfo> comparendosinfo = Enumerable.Empty<ComparendoInfo>();
        private IList<ComparendoInfo> selectedComparendo = new List<ComparendoInfo>();

        public ComparendoInfo? liquidacioneslist { get; set; }

        async Task ComparendoByCedula()
        {
            // If the input is blank or whitespace, the method returns early and the previous
            // comparendosinfo stays unchanged.
            if (string.IsNullOrWhiteSpace(pcedula))
            {
                return;
            }

            // The cedula is trimmed before the lookup, so " 123 " is searched as "123".
            comparendosinfo = await comparendoService!.GetInfoComparendo(pcedula!.Trim());

            // The console message is printed whenever either the result or liquidacioneslist is
            // null, not only when no records come back.
            if (comparendosinfo != null && liquidacioneslist != null)
            {
                foreach (var comparendo in comparendosinfo)
                {
                    // Recorrer las propiedades del comparendo actual
                    foreach (var propiedad in typeof(ComparendoInfo).GetProperties())
                    {
                        // Obtener el nombre de la propiedad
                        string nombrePropiedad = propiedad.Name;

                        // Obtener el valor de la propiedad
                        object valorPropiedad = propiedad.GetValue(comparendo);
                        // A null property becomes "N/A"; the string is local to each pass of the
                        // loop.
                        string valor = valorPropiedad is not null ? valorPropiedad.ToString() : "N/A";
                    }
                }
            }
            else
            {
                Console.WriteLine("No se encontraron comparendos.");
            }
        }
        async Task EnviarDatos()
        {
            try
            {
                // Only the first selected item is used even if several are selected. With no
                // selection nothing happens and the dialog stays open.
                if (selectedComparendo != null && selectedComparendo.Any())
                {
                    var comparendocapturadobusqueda = selectedComparendo[0].Comparendo;

                    // The value is stored before the dialog closes, so code reading the service
                    // after closing sees it.
                    await busquedaService.ComparendoCapturado(comparendocapturadobusqueda);
                    Console.WriteLine("El comparendo enviado es: " + comparendocapturadobusqueda);

                    

                    // The dialog is closed with a null result; the captured comparendo is passed
                    // only through BusquedaService.
                    dialogService.Close(null);
                    StateHasChanged();
                }


            }
            catch (Exception e) { Console.WriteLine("Error al asignar comparendo: " + e.Message); }


        }
    }
}
