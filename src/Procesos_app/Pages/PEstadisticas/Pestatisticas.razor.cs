/*
 * Shows a statistics page with two tabs, each holding a pie chart, built by hand in
 * BuildRenderTree instead of Razor markup. When the page first loads, OnInitializedAsync sets both
 * dates to the current time and fills Itemlist from the statistics service, and the first chart
 * reads that list. The second chart reads Xinfrac, which stays empty until the user picks a date
 * range and presses the query button that runs Carga_inf. The tab1 and tab2 flags, set by
 * displayTabs, decide which tab body is built, so only one chart is in the tree at a time. The
 * helper methods wrap their output in regions so each can number its frames from zero.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services;
using Procesos_app.Shared.Services.SEstadisticas;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Radzen;
using Radzen.Blazor;

namespace Procesos_app.Pages.PEstadisticas
{
    #region PESTADISTICAS
    /// <summary>
    /// Maps the component to the /Pestadisticas route; no Razor template exists, so all markup
    /// comes from BuildRenderTree below.
    /// </summary>
    [Route("/Pestadisticas")]

    public class Pestatisticas : ComponentBase
    {
        #region DECLARACIONES E INYECCIONES

        /// <summary>
        /// Supplies both datasets: GetList for the first chart and Por_Infraccion for the
        /// date-filtered second chart.
        /// </summary>
        [Inject] IestadisticaService estadisticaServices { get; set; }
        [Inject] IComparendoService ComparendoService { get; set; }
        /// <summary>
        /// Used only to show an alert when the date-range query throws.
        /// </summary>
        [Inject] DialogService DialogService { get; set; }
        /// <summary>
        /// Starts true so the first tab shows on load; displayTabs keeps tab1 and tab2 from both
        /// being true.
        /// </summary>
        private bool tab1 = true;
        
        /// <summary>
        /// Data for the first pie chart, loaded once at initialization. It starts as an empty list
        /// so the chart still has something to bind if loading fails.
        /// </summary>
        public List<Estadistica_Gen> Itemlist { get; set; } = new List<Estadistica_Gen>();
        /// <summary>
        /// Data for the second pie chart; empty until the first successful query.
        /// </summary>
        public List<Estadistica_Gen> Xinfrac { get; set; } = new List<Estadistica_Gen>();

        /// <summary>
        /// Passed to every data labels component, and nothing in this class changes it, so labels
        /// always show.
        /// </summary>
        private bool showDataLabels = true;

        /// <summary>
        /// desde and hasta hold the range sent to Por_Infraccion; the date inputs write them
        /// through setter lambdas, and both start at the current time.
        /// </summary>
        private bool tab2; public DateTime desde;
        public DateTime hasta;

        
        #endregion

        #region VISTA

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// Every OpenElement has a matching CloseElement inside the same branch: the tab1 block
        /// opens six elements (20 through 36) and closes six, so new markup inside a tab body needs
        /// its close in that same if-block.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content-wrapper");
            builder.OpenElement(2, "section");
            builder.AddAttribute(3, "class", "content-header");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container-fluid");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-md-12");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card card-primary");
            builder.AddMarkupContent(12, "<div class=\"card-header p-1\" style=\"background-color:#112366; height: 31px \"><h5 class=\"card-title ms-2\" style=\"color:white\">Informes Estadisticos</h5></div>");

            builder.OpenElement(13, "ul");
            builder.AddAttribute(14, "class", "nav nav-tabs");
            builder.AddAttribute(15, "id", "custom-content-below-tab");
            builder.AddAttribute(16, "role", "tablist");
            // Each tab gets its own region sequence (17 and 18), so the frames inside RenderTab,
            // numbered from zero, don't clash between the two calls.
            RenderTab(builder, 17, 1, tab1, "Procesos Coactivos");
            RenderTab(builder, 18, 2, tab2, "Multas Por Infracciones");
            builder.CloseElement();

            // When tab1 is false this branch is skipped and the chart leaves the tree; switching
            // back rebuilds it from the Itemlist already held, without reloading.
            if (tab1)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "tab-content");
                builder.AddAttribute(22, "id", "custom-content-below-tabContent");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "tab-pane fade show active");
                builder.AddAttribute(25, "id", "contenidoLiquidacion");
                builder.AddAttribute(26, "role", "tabpanel");
                builder.AddAttribute(27, "aria-labelledby", "pestañaLiquidacion");
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "card-body");
                builder.AddMarkupContent(30, "<hr color=\"lightgray\" style=\"background-color:ghostwhite\" size=\"3\">");
                builder.AddMarkupContent(31, "<h5 class=\"d-flex justify-content-center\" style=\"color:black\">Multas Con Proceso Coactivo</h5>");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "container");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "row");
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-sm-12 col-lg-6 offset-lg-3 my-5");
                RenderPieChart(builder, 38, Itemlist);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (tab2)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "tab-pane");
                builder.AddAttribute(42, "id", "contenidoPagos");
                builder.AddAttribute(43, "role", "tabpanel");
                builder.AddAttribute(44, "aria-labelledby", "pestañaResoluciones");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "card-body");
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "row mt-0 w-100");
                // The lambdas only assign the fields; no query runs until the button is pressed.
                RenderDateInput(builder, 49, "Desde Fecha", desde, value => desde = value);
                RenderDateInput(builder, 50, "Hasta Fecha", hasta, value => hasta = value);
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "col bg-transparent mt-3 ms-2");
                builder.OpenElement(53, "button");
                builder.AddAttribute(54, "type", "button");
                builder.AddAttribute(55, "Style", "font-size:12px;border-radius:15px;");
                builder.AddAttribute(56, "class", "btn btn-primary pull-right");
                // Because the callback's receiver is this component, Blazor re-renders after
                // Carga_inf's task completes, so the new Xinfrac reaches the chart.
                builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Carga_inf));
                builder.AddContent(58, "Consultar");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(59, "<hr>");
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "row");
                builder.AddMarkupContent(62, "<h4 class=\"d-flex justify-content-center\" style=\"color:black\">Multas Por Infracciones De Transito</h4>");
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "col-sm-12 col-lg-6 offset-lg-3 my-5");
                RenderPieChart(builder, 65, Xinfrac);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The footer sits outside both tab branches, so the close link shows whichever tab is
            // active.
            builder.AddMarkupContent(70, "<div class=\"card-footer\"><div class=\"row bg-transparent\"><div class=\"col-sm-3 ms-2\"><a href=\"/\" Style=\"font-size:12px; border-radius:15px;\" class=\"btn btn-primary pull-right\">Cerrar</a></div></div></div>");
            // Closes the six outer elements opened at the start: card, column, row, container,
            // section and wrapper.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one list item with a button. A true active flag adds the "active" class. The click
        /// calls displayTabs with the tabNumber captured in the closure, and the re-render that
        /// follows builds the other tab body.
        /// </summary>
        private void RenderTab(RenderTreeBuilder builder, int sequence, int tabNumber, bool active, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", "nav-link " + (active ? "active" : ""));
            builder.AddAttribute(5, "id", "pestañaLiquidacion");
            builder.AddAttribute(6, "data-toggle", "pill");
            builder.AddAttribute(7, "href", "#contenidoLiquidacion");
            builder.AddAttribute(8, "role", "tab");
            builder.AddAttribute(9, "aria-controls", "contenidoLiquidacion");
            builder.AddAttribute(10, "aria-selected", "true");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => displayTabs(tabNumber)));
            builder.AddContent(12, title);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Does by hand the two-way binding that a formatted bind does in Razor. The value is
        /// written as yyyy-MM-dd in the invariant culture, the form an HTML date input expects.
        /// CreateBinder parses the change event's string with the same format and hands the
        /// DateTime to setter, so a picked date arrives at midnight while the initial value still
        /// has the time of day. SetUpdatesAttributeName("value") tells the renderer that onchange
        /// updates the value attribute, so the DOM value stays in sync.
        /// </summary>
        private void RenderDateInput(RenderTreeBuilder builder, int sequence, string label, DateTime value, Action<DateTime> setter)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-2");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-group");
            builder.OpenElement(4, "label");
            builder.AddContent(5, label);
            builder.CloseElement();
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "type", "date");
            builder.AddAttribute(8, "style", "width:150px;");
            builder.AddAttribute(9, "class", "form-control col-auto");
            builder.AddAttribute(10, "value", BindConverter.FormatValue(value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, setter, value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a RadzenChart with a single pie series. The series and its data labels are passed
        /// as nested ChildContent fragments, each built by its own builder parameter.
        /// CategoryProperty and ValueProperty are strings, so they must match property names on
        /// Estadistica_Gen: slice labels come from nombre and slice sizes from valor.
        /// </summary>
        private void RenderPieChart(RenderTreeBuilder builder, int sequence, List<Estadistica_Gen> data)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenChart>(0);
            builder.AddAttribute(1, "SeriesClick", EventCallback.Factory.Create<SeriesClickEventArgs>(this, OnSeriesClick));
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<RadzenPieSeries<Estadistica_Gen>>(3);
                series.AddAttribute(4, "Data", data);
                series.AddAttribute(5, "Title", "No. De Comparendos ");
                series.AddAttribute(6, "CategoryProperty", "nombre");
                series.AddAttribute(7, "ValueProperty", "valor");
                series.AddAttribute(8, "ChildContent", (RenderFragment)(labels =>
                {
                    labels.OpenComponent<RadzenSeriesDataLabels>(9);
                    labels.AddAttribute(10, "Visible", showDataLabels);
                    labels.CloseComponent();
                }));
                series.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        #endregion

        #region METODOS
        // ESTAS DIRECTIVAS PERMITEN VISUALIZAR LAS PESTAÑAS DE CADA SECCION
        public void displayTabs(int TabNumber)
        {
            // Any number other than 1 or 2 leaves both flags as they were.
            switch (TabNumber)
            {
                case 1:
                    tab1 = true;
                    tab2 = false;
                break;
                
                case 2:
                    tab1 = false;
                    tab2 = true;
                break;
            }
        }

       
        /// <summary>
        /// Blazor can render once while the awaited load is still running, so the first chart may
        /// draw empty and then redraw when Itemlist arrives.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            desde = System.DateTime.Now;
            hasta = System.DateTime.Now;
            await Carga_datos();
        }

        void OnSeriesClick(SeriesClickEventArgs args)
        {
        }

        /// <summary>
        /// Exceptions are only written to the console; Itemlist keeps its earlier value (the empty
        /// list on first load), so the chart shows nothing instead of the page failing.
        /// </summary>
        private async Task Carga_datos()
        {
            try
            {
                Itemlist = await estadisticaServices.GetList();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error en getresoluciones: " + e.Message);
            }
        }

        /// <summary>
        /// Sends desde and hasta as they stand, including the time of day the initial values carry.
        /// </summary>
        private async Task Carga_inf()
        {
            try
            {
                // If the call throws, the error is shown in an alert and Xinfrac keeps the
                // results of the last successful query.
                Xinfrac = await estadisticaServices.Por_Infraccion(desde, hasta);
            }
            catch (Exception e)
            {
                // The message goes to the console before the alert, so the log keeps it after the
                // dialog is dismissed.
                Console.WriteLine("Error en getresoluciones: " + e.Message);
                await DialogService.Alert("Error en la consulta: " + e.Message, "Estadisticas", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
            }
        }


        #endregion
    }


    #endregion
}
