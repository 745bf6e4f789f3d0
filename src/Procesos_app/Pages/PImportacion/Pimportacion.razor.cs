/*
 * Renders a two-tab page where a user uploads comma-separated text files, stages each line as a
 * row through IimportadosService, and then triggers processing of the staged rows. The comparendo
 * tab reads its file twice: once to count lines for a progress bar, then again to clear the staged
 * rows and add one Importados per line that has at least 59 fields, after which the grid reloads
 * from the service. The recaudo tab reads its whole file at once, clears the staged recaudo rows,
 * and adds one Recaudo_Externo per line that has at least 15 fields, reloading its grid after each
 * row. Each Procesar button asks for confirmation first, and the comparendo one also requires an
 * authenticated user with role claim "2". The flags tab1/tab2 choose which tab renders, and
 * bot/bot2 swap the determinate and indeterminate progress bars.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services.SImportados;
using Radzen;
using Radzen.Blazor;
using System.Linq;
using System.Security.Claims;
using Dapper;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;


namespace Procesos_app.Pages.PImportacion

{
    /// <summary>
    /// The page is served at /ImportacionPage, and all of its markup is produced in code by
    /// BuildRenderTree.
    /// </summary>
    [Route("/ImportacionPage")]

    public class Pimportacion : ComponentBase


    {
        /// <summary>
        /// Read only by PermisoProcesar, to get the current user's role claims.
        /// </summary>
        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject]
        private TooltipService tooltipService { get; set; }
        /// <summary>
        /// Every data operation goes through this service: clearing staged rows, adding rows,
        /// listing them for the grids, and running the processing steps.
        /// </summary>
        [Inject]
        private IimportadosService ImportServices { get; set; }

        /// <summary>
        /// Used for the confirm and alert dialogs in the import and processing methods.
        /// </summary>
        [Inject]
        private DialogService DialogService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Used only for the permission-denied alert in PermisoProcesar.
        /// </summary>
        [Inject]
        private DialogService dialogService { get; set; }
        /// <summary>
        /// Set alongside Itemlist by Mostrar_Plano; the grid binds to Itemlist itself, not to this
        /// query.
        /// </summary>
        IQueryable<Importados> data;
        /// <summary>
        /// Bound as the comparendo grid's Data. Mostrar_Plano replaces the whole list, and the
        /// field keeps the rows while the other tab is shown.
        /// </summary>
        public List<Importados> Itemlist { get; set; } = new List<Importados>();        
        /// <summary>
        /// Set alongside Itemlistrec by Mostrar_rec; the recaudo grid binds to the list.
        /// </summary>
        IQueryable<Recaudo_Externo> datarec;
        /// <summary>
        /// Bound as the recaudo grid's Data; Mostrar_rec replaces it after every added row.
        /// </summary>
        public List<Recaudo_Externo> Itemlistrec { get; set; } = new List<Recaudo_Externo>();        

        /// <summary>
        /// Passed as IsLoading to both grids; it is true only while ShowLoading is suspended at its
        /// yield.
        /// </summary>
        bool isLoading;
        /// <summary>
        /// Exactly one of tab1/tab2 is true after any call to displayTabs with 1 or 2; the page
        /// starts on the comparendo tab.
        /// </summary>
        bool tab1 = true;
        bool tab2 = false;
        /// <summary>
        /// bot shows the line-count progress bar and bot2 the indeterminate one; Procesar_Comp
        /// swaps both together and restores them when it finishes.
        /// </summary>
        bool bot2 = false;
        bool bot = true;
        /// <summary>
        /// Cap in bytes passed to OpenReadStream for the comparendo file: 2147483648 is 2 GiB. A
        /// file larger than this makes the stream throw, which ends up in Leer_plano's outer catch.
        /// </summary>
        private long maxFileSize = 2147483648;
        /// <summary>
        /// Number of rows added so far in the current comparendo import; drives the progress bar's
        /// Value.
        /// </summary>
        double value = 0;
        /// <summary>
        /// Physical line count from the first pass, used as the bar's Max. Skipped lines are
        /// counted here but never added to value, so with 100 lines of which 3 are too short, the
        /// bar stops at 97 of 100.
        /// </summary>
        private int totalLineas;
        /// <summary>
        /// Recomputed on every call to PermisoProcesar.
        /// </summary>
        private bool userHasAccess;
        /// <summary>
        /// Compared with the value of each ClaimTypes.Role claim of the current user.
        /// </summary>
        private string requiredRole = "2";

        public string ruta = "d:\\plano_comp.txt";

        /// <summary>
        /// Sequence numbers are literal constants, unique across the method, because Blazor's diff
        /// matches frames by them. New frames need unused numbers, and every
        /// OpenElement/OpenComponent must keep its matching Close call so the nesting stays
        /// balanced.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Pestañas
            builder.OpenElement(0, "ul");
            // The tab strip always renders; only the panel below it depends on tab1/tab2.
            builder.AddAttribute(1, "class", "nav nav-tabs p-0 me-0");
            builder.AddAttribute(2, "id", "custom-content-below-tab");
            builder.AddAttribute(3, "role", "tablist");

            builder.OpenElement(4, "li");
            builder.AddAttribute(5, "class", "nav-item");
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "type", "button");
            // The active style follows tab1, so it moves with the state set by displayTabs, not
            // with any client-side tab script.
            builder.AddAttribute(8, "class", "nav-link " + (tab1 ? "active" : ""));
            builder.AddAttribute(9, "id", "pestañaLiquidacion");
            builder.AddAttribute(10, "data-toggle", "pill");
            builder.AddAttribute(11, "href", "#contenidoLiquidacion");
            builder.AddAttribute(12, "role", "tab");
            builder.AddAttribute(13, "aria-controls", "contenidoLiquidacion");
            builder.AddAttribute(14, "aria-selected", "true");
            // An EventCallback created with this as receiver makes Blazor re-render the component
            // after displayTabs runs. That re-render is what swaps the panel.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => displayTabs(1)));
            builder.AddContent(16, "Comparendos");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "li");
            builder.AddAttribute(18, "class", "nav-item");
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "type", "button");
            builder.AddAttribute(21, "class", "nav-link " + (tab2 ? "active" : ""));
            builder.AddAttribute(22, "id", "pestañaLiquidacion");
            builder.AddAttribute(23, "data-toggle", "pill");
            builder.AddAttribute(24, "href", "#contenidoLiquidacion");
            builder.AddAttribute(25, "role", "tab");
            builder.AddAttribute(26, "aria-controls", "contenidoLiquidacion");
            builder.AddAttribute(27, "aria-selected", "true");
            // Same pattern as the first tab, selecting tab 2.
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => displayTabs(2)));
            builder.AddContent(29, "Recaudo Externo");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Pestaña de comparendos
            if (tab1)
            {
                // The panel exists only while tab1 is true. Switching tabs removes it from the
                // tree rather than hiding it, so the grid and file input are rebuilt when the user
                // returns.
                builder.OpenElement(30, "div");
                // Inside the if, tab1 is always true, so the class is always "tab-pane show
                // active".
                builder.AddAttribute(31, "class", "tab-pane " + (tab1 ? "show active" : ""));
                builder.AddAttribute(32, "id", "pestañaComp");
                builder.AddAttribute(33, "role", "tabpanel");
                builder.AddAttribute(34, "aria-labelledby", "pestañaResoluciones");
                builder.OpenElement(35, "section");
                builder.AddAttribute(36, "class", "content");

                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "container-fluid");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "row bg-transparent");

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "col-3");
                // Choosing a file fires Leer_plano at once. There is no separate upload step:
                // selecting the file replaces the staged rows.
                builder.OpenComponent<InputFile>(43);
                builder.AddAttribute(44, "Style", "Font-size:12px; border-radius:15px; height:35px;");
                builder.AddAttribute(45, "class", "btn btn-primary pull-right");
                builder.AddAttribute(46, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, Leer_plano));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "col-2 ms-4");
                builder.OpenElement(49, "button");
                builder.AddAttribute(50, "type", "button");
                builder.AddAttribute(51, "Style", "font-size:12px; border-radius:15px;");
                builder.AddAttribute(52, "class", "btn btn-danger");
                // The Procesar button goes through PermisoProcesar, which runs the role check
                // before Procesar_Comp can run.
                builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PermisoProcesar));
                builder.AddAttribute(54, "asp-route-id", "");
                builder.AddContent(55, "Procesar");
                builder.CloseElement();
                builder.CloseElement();

                // Determinate bar over the line count; hidden while Procesar_Comp runs.
                if (bot)
                {
                    builder.OpenElement(56, "div");
                    builder.AddAttribute(57, "class", "col ms-2 mt-2 p-0");
                    builder.OpenComponent<RadzenProgressBar>(58);
                    builder.AddAttribute(59, "Min", 0d);
                    // Before any import, totalLineas is 0, so Min and Max are both 0.
                    builder.AddAttribute(60, "Max", (double)totalLineas);
                    builder.AddAttribute(61, "Value", value);
                    // Writes any value the bar reports back into the same field that Leer_plano
                    // increments.
                    builder.AddAttribute(62, "ValueChanged", new Action<double>(nuevoValor => value = nuevoValor));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                // Shown only while Procesar_Comp is waiting on the service.
                if (bot2)
                {
                    builder.OpenElement(63, "div");
                    builder.AddAttribute(64, "class", "col ms-2 mt-2 p-0");
                    builder.OpenComponent<RadzenProgressBar>(65);
                    builder.AddAttribute(66, "Value", 100d);
                    builder.AddAttribute(67, "ShowValue", false);
                    builder.AddAttribute(68, "Mode", ProgressBarMode.Indeterminate);
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                // Closes the row and container-fluid opened for the file input, button and bars.
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "container-fluid pt-2");
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "row");
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-12 p-0");
                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", "card");
                // Static header markup, emitted as a single frame.
                builder.AddMarkupContent(77, "<div class=\"card-header p-0\" style=\"background-color: #112366; height: 31px;\"><h5 class=\"card-title ms-2 mt-1\" style=\"color:white\">Importar Comparendos</h5></div>");
                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "row");
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "col-12");
                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "card");
                builder.OpenElement(84, "div");
                builder.AddAttribute(85, "class", "card-body  mt-1");

                // Comparendo grid: 8 rows per page, sortable, resizable. Of the columns with a
                // Property, only comparendo has Filterable set to true.
                builder.OpenComponent<RadzenDataGrid<Importados>>(86);
                builder.AddAttribute(87, "AllowFiltering", true);
                builder.AddAttribute(88, "AllowColumnResize", true);
                builder.AddAttribute(89, "AllowAlternatingRows", false);
                builder.AddAttribute(90, "FilterMode", FilterMode.SimpleWithMenu);
                builder.AddAttribute(91, "AllowGrouping", false);
                builder.AddAttribute(92, "AllowSorting", true);
                builder.AddAttribute(93, "PageSize", 8);
                builder.AddAttribute(94, "AllowPaging", true);
                builder.AddAttribute(95, "PagerHorizontalAlign", HorizontalAlign.Left);
                builder.AddAttribute(96, "Data", Itemlist);
                builder.AddAttribute(97, "ColumnWidth", "350px");
                builder.AddAttribute(98, "LogicalFilterOperator", LogicalFilterOperator.Or);
                builder.AddAttribute(99, "ShowPagingSummary", true);
                // Reflects isLoading at render time; see ShowLoading for how briefly it is true.
                builder.AddAttribute(100, "IsLoading", isLoading);
                builder.AddAttribute(101, "Columns", (RenderFragment)(columnas =>
                {
                    columnas.OpenComponent<RadzenDataGridColumn<Importados>>(102);
                    // Property strings are member names of Importados and must keep matching them.
                    columnas.AddAttribute(103, "Property", "comparendo");
                    columnas.AddAttribute(104, "Title", "Comparendo");
                    // Frozen keeps the comparendo column in place while the other columns scroll
                    // horizontally.
                    columnas.AddAttribute(105, "Frozen", true);
                    columnas.AddAttribute(106, "Width", "190px");
                    columnas.AddAttribute(107, "Filterable", true);
                    columnas.AddAttribute(108, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Importados>>(109);
                    columnas.AddAttribute(110, "Property", "fecha");
                    columnas.AddAttribute(111, "Title", "Fecha");
                    columnas.AddAttribute(112, "Width", "120px");
                    columnas.AddAttribute(113, "Filterable", false);
                    columnas.AddAttribute(114, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Importados>>(115);
                    columnas.AddAttribute(116, "Property", "hora");
                    columnas.AddAttribute(117, "Title", "Hora");
                    columnas.AddAttribute(118, "Width", "200px");
                    columnas.AddAttribute(119, "Filterable", false);
                    columnas.AddAttribute(120, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Importados>>(121);
                    columnas.AddAttribute(122, "Property", "lugar");
                    columnas.AddAttribute(123, "Title", "Lugar");
                    columnas.AddAttribute(124, "Width", "200px");
                    columnas.AddAttribute(125, "Filterable", false);
                    columnas.AddAttribute(126, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Importados>>(127);
                    columnas.AddAttribute(128, "Property", "cedula");
                    columnas.AddAttribute(129, "Title", "Documento");
                    columnas.AddAttribute(130, "Width", "160px");
                    columnas.AddAttribute(131, "Filterable", false);
                    columnas.AddAttribute(132, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Importados>>(133);
                    columnas.AddAttribute(134, "Property", "infraccion");
                    columnas.AddAttribute(135, "Title", "Infracción");
                    columnas.AddAttribute(136, "Width", "160px");
                    columnas.AddAttribute(137, "Filterable", false);
                    columnas.AddAttribute(138, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Importados>>(139);
                    columnas.AddAttribute(140, "Property", "valor");
                    columnas.AddAttribute(141, "Title", "Valor Multa");
                    columnas.AddAttribute(142, "Width", "160px");
                    columnas.AddAttribute(143, "Filterable", false);
                    columnas.AddAttribute(144, "HeaderCssClass", "rz-background-color-primary-lighter");
                    // The template shows valor formatted as currency with the current culture;
                    // under en-US, 1500 shows as "$1,500.00".
                    columnas.AddAttribute(145, "Template", (RenderFragment<Importados>)(registro => celda =>
                    {
                        celda.OpenElement(146, "span");
                        celda.AddContent(147, registro.valor.ToString("C"));
                        celda.CloseElement();
                    }));
                    columnas.CloseComponent();

                    // A column with no Property and an empty template, so it renders as a blank
                    // 80px column.
                    columnas.OpenComponent<RadzenDataGridColumn<Importados>>(148);
                    columnas.AddAttribute(149, "Width", "80px");
                    columnas.AddAttribute(150, "FilterValue", false);
                    columnas.AddAttribute(151, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    columnas.AddAttribute(152, "Template", (RenderFragment<Importados>)(registro => celda => { }));
                    columnas.CloseComponent();
                }));
                builder.CloseComponent();

                // These ten closes match, in reverse order: card-body, card, col-12, row, card,
                // col-12 p-0, row, container-fluid pt-2, section and the tab-pane div.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Pestaña de recaudo externo
            if (tab2)
            {
                // Same structure as the comparendo panel, present only while tab2 is true.
                builder.OpenElement(153, "div");
                // Inside the if, tab2 is always true, so the class is always "tab-pane show
                // active".
                builder.AddAttribute(154, "class", "tab-pane " + (tab2 ? "show active" : ""));
                builder.AddAttribute(155, "id", "pestañaPagos");
                builder.AddAttribute(156, "role", "tabpanel");
                builder.AddAttribute(157, "aria-labelledby", "pestañaResoluciones");
                builder.OpenElement(158, "section");
                builder.AddAttribute(159, "class", "content");

                builder.OpenElement(160, "div");
                builder.AddAttribute(161, "class", "container-fluid");
                builder.OpenElement(162, "div");
                builder.AddAttribute(163, "class", "row bg-transparent");

                builder.OpenElement(164, "div");
                builder.AddAttribute(165, "class", "col-3");
                builder.OpenComponent<InputFile>(166);
                builder.AddAttribute(167, "Style", "font-size:12px; border-radius:15px; height:35px;");
                builder.AddAttribute(168, "class", "btn btn-primary pull-right");
                // Choosing a file fires Leer_Rec, which clears and restages the recaudo rows right
                // away.
                builder.AddAttribute(169, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, Leer_Rec));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(170, "div");
                builder.AddAttribute(171, "class", "col-2 ms-4");
                builder.OpenElement(172, "button");
                builder.AddAttribute(173, "type", "button");
                builder.AddAttribute(174, "Style", "font-size:12px; border-radius:15px;");
                builder.AddAttribute(175, "class", "btn btn-danger");
                // This button calls Procesar_Rec directly, and that method only asks for
                // confirmation before calling the service.
                builder.AddAttribute(176, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Procesar_Rec));
                builder.AddAttribute(177, "asp-route-id", "");
                builder.AddContent(178, "Procesar");
                builder.CloseElement();
                builder.CloseElement();

                // Unlike the comparendo tab, this indeterminate bar is not tied to bot/bot2 and
                // shows whenever the tab is open.
                builder.OpenElement(179, "div");
                builder.AddAttribute(180, "class", "col ms-2 mt-2 p-0");
                builder.OpenComponent<RadzenProgressBar>(181);
                builder.AddAttribute(182, "Value", 100d);
                builder.AddAttribute(183, "ShowValue", false);
                builder.AddAttribute(184, "Mode", ProgressBarMode.Indeterminate);
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(185, "div");
                builder.AddAttribute(186, "class", "container-fluid pt-2");
                builder.OpenElement(187, "div");
                builder.AddAttribute(188, "class", "row ");
                builder.OpenElement(189, "div");
                builder.AddAttribute(190, "class", "col-12 p-0");
                builder.OpenElement(191, "div");
                builder.AddAttribute(192, "class", "card");
                builder.AddMarkupContent(193, "<div class=\"card-header p-0\" style=\"background-color: #112366; height: 31px;\"><h5 class=\"card-title ms-2 mt-1\" style=\"color:white\">Importar Recaudo Externo</h5></div>");
                builder.OpenElement(194, "div");
                builder.AddAttribute(195, "class", "row");
                builder.OpenElement(196, "div");
                builder.AddAttribute(197, "class", "col-12");
                builder.OpenElement(198, "div");
                builder.AddAttribute(199, "class", "card");
                builder.OpenElement(200, "div");
                builder.AddAttribute(201, "class", "card-body  mt-1");

                // Recaudo grid with the same paging, sorting and filter settings as the comparendo
                // grid, bound to Itemlistrec.
                builder.OpenComponent<RadzenDataGrid<Recaudo_Externo>>(202);
                builder.AddAttribute(203, "AllowFiltering", true);
                builder.AddAttribute(204, "AllowColumnResize", true);
                builder.AddAttribute(205, "AllowAlternatingRows", false);
                builder.AddAttribute(206, "FilterMode", FilterMode.SimpleWithMenu);
                builder.AddAttribute(207, "AllowGrouping", false);
                builder.AddAttribute(208, "AllowSorting", true);
                builder.AddAttribute(209, "PageSize", 8);
                builder.AddAttribute(210, "AllowPaging", true);
                builder.AddAttribute(211, "PagerHorizontalAlign", HorizontalAlign.Left);
                builder.AddAttribute(212, "Data", Itemlistrec);
                builder.AddAttribute(213, "ColumnWidth", "350px");
                builder.AddAttribute(214, "LogicalFilterOperator", LogicalFilterOperator.Or);
                builder.AddAttribute(215, "ShowPagingSummary", true);
                builder.AddAttribute(216, "IsLoading", isLoading);
                builder.AddAttribute(217, "Columns", (RenderFragment)(columnas =>
                {
                    columnas.OpenComponent<RadzenDataGridColumn<Recaudo_Externo>>(218);
                    // Property strings must match Recaudo_Externo member names.
                    columnas.AddAttribute(219, "Property", "comparendo");
                    columnas.AddAttribute(220, "Title", "Comparendo");
                    columnas.AddAttribute(221, "Frozen", true);
                    columnas.AddAttribute(222, "Width", "160px");
                    columnas.AddAttribute(223, "Filterable", true);
                    columnas.AddAttribute(224, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Recaudo_Externo>>(225);
                    columnas.AddAttribute(226, "Property", "fecha");
                    columnas.AddAttribute(227, "Title", "Fecha");
                    columnas.AddAttribute(228, "Filterable", false);
                    columnas.AddAttribute(229, "Width", "160px");
                    columnas.AddAttribute(230, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Recaudo_Externo>>(231);
                    columnas.AddAttribute(232, "Property", "hora");
                    columnas.AddAttribute(233, "Title", "Hora");
                    columnas.AddAttribute(234, "Filterable", false);
                    columnas.AddAttribute(235, "Width", "200px");
                    columnas.AddAttribute(236, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Recaudo_Externo>>(237);
                    columnas.AddAttribute(238, "Property", "infractor");
                    columnas.AddAttribute(239, "Title", "Infractor");
                    columnas.AddAttribute(240, "Filterable", false);
                    columnas.AddAttribute(241, "Width", "200px");
                    columnas.AddAttribute(242, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Recaudo_Externo>>(243);
                    columnas.AddAttribute(244, "Property", "tipo_rec");
                    columnas.AddAttribute(245, "Title", "Tipo Recaudo");
                    columnas.AddAttribute(246, "Filterable", false);
                    columnas.AddAttribute(247, "Width", "160px");
                    columnas.AddAttribute(248, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Recaudo_Externo>>(249);
                    columnas.AddAttribute(250, "Property", "cheque");
                    columnas.AddAttribute(251, "Title", "Cheque");
                    columnas.AddAttribute(252, "Filterable", false);
                    columnas.AddAttribute(253, "Width", "160px");
                    columnas.AddAttribute(254, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Recaudo_Externo>>(255);
                    columnas.AddAttribute(256, "Property", "efectivo");
                    // The column titled Valor shows the efectivo field, not recaudo.
                    columnas.AddAttribute(257, "Title", "Valor");
                    columnas.AddAttribute(258, "Filterable", false);
                    columnas.AddAttribute(259, "Width", "160px");
                    columnas.AddAttribute(260, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    columnas.CloseComponent();

                    // A blank trailing column, as in the comparendo grid.
                    columnas.OpenComponent<RadzenDataGridColumn<Recaudo_Externo>>(261);
                    columnas.AddAttribute(262, "Width", "80px");
                    columnas.AddAttribute(263, "FilterValue", false);
                    columnas.AddAttribute(264, "Template", (RenderFragment<Recaudo_Externo>)(registro => celda => { }));
                    columnas.CloseComponent();
                }));
                builder.CloseComponent();

                // Ten closes, mirroring the comparendo panel, down to the tab-pane div.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        
        /// <summary>
        /// Only 1 and 2 change state; any other number leaves both flags as they were. The
        /// re-render comes from the EventCallback that calls this method.
        /// </summary>
        public void displayTabs(int TabNumber)
        {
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
        /// Two passes over the same file: count the lines, then clear the staged rows and add one
        /// row per valid line, refreshing the progress bar after each. The grid is reloaded at the
        /// end.
        /// </summary>
        private async Task Leer_plano(InputFileChangeEventArgs e) 
        {
            {

                // A null event or a missing file does nothing and shows no message.
                if (e?.File != null)
                {

                    IBrowserFile archivo = e.File;
                    try
                    {
                        int estado = 1;
                        // Reset before counting so each new file's bar starts from zero.
                        totalLineas = 0;
                        value = 0;

                        // ------ Contar líneas ---------
                        using (var stream = archivo.OpenReadStream(maxAllowedSize: maxFileSize))
                        using (var reader = new StreamReader(stream))
                        {
                            // The first pass only counts lines to size the progress bar; content
                            // is ignored.
                            while (await reader.ReadLineAsync() != null)
                            {
                                totalLineas++;
                            }
                        }
                       
                        // Opens a new stream for the second pass, since the first one was read to
                        // the end.
                        using (var stream = archivo.OpenReadStream(maxAllowedSize: maxFileSize))
                        using (var reader = new StreamReader(stream))
                        {
                            // Staged rows are cleared only after counting succeeds, so a file that
                            // fails to open leaves the earlier rows in place.
                            ImportServices.DeleteAll();
                            string linea;

                            // Streams line by line, so the whole file never sits in memory at
                            // once.
                            while ((linea = await reader.ReadLineAsync()) != null)
                            {
                                // Dividir la línea por comas
                                string[] columnas = linea.Split(',');

                                // Split is a plain comma split with no quote handling, so a comma
                                // inside a field shifts every later index. Lines with fewer than
                                // 59 pieces are logged and skipped.
                                if (columnas.Length >= 59) // Verificar que haya al menos 59 columnas
                                {
                                    // Any parse failure skips only this line: it is logged, value
                                    // is not incremented, and the loop goes on.
                                    try
                                    {
                                        // Crear un nuevo registro importado desde las columnas
                                        Importados nuevoRegistro = new Importados();

                                        // Field indices are fixed positions in the file layout: 1
                                        // is comparendo, 2 the date, 3 the time, 4 the place and
                                        // 14 the document number.
                                        nuevoRegistro.comparendo = columnas[1];
                                        nuevoRegistro.cedula = columnas[14];
                                        // DateTime.Parse uses the server's current culture, so the
                                        // date text must match that culture's format or the line
                                        // is skipped.
                                        nuevoRegistro.fecha = DateTime.Parse(columnas[2]);
                                        nuevoRegistro.hora = columnas[3];
                                        nuevoRegistro.lugar = columnas[4];
                                        // Field 53 must be an integer. A 4 is stored as 1 and
                                        // every other value is kept, so "4" becomes 1 and "2"
                                        // stays 2.
                                        estado = int.Parse(columnas[53]);
                                        if (estado == 4) nuevoRegistro.estado = 1; else nuevoRegistro.estado = estado;
                                        nuevoRegistro.placa = columnas[7];
                                        // int.Parse throws on empty or non-numeric text, which
                                        // skips the line; this applies to fields 9, 15 and 18 too.
                                        nuevoRegistro.tipo_veh = int.Parse(columnas[9]);
                                        nuevoRegistro.tipo_id = int.Parse(columnas[15]);
                                        nuevoRegistro.nombres = columnas[16];
                                        nuevoRegistro.apellidos = columnas[17];
                                        nuevoRegistro.edad = int.Parse(columnas[18]);
                                        nuevoRegistro.dir = columnas[19];
                                        nuevoRegistro.email = columnas[20];
                                        nuevoRegistro.tel = columnas[21];
                                        nuevoRegistro.ciudad = columnas[22];
                                        // float.Parse also follows the current culture's decimal
                                        // separator.
                                        nuevoRegistro.valor = float.Parse(columnas[50]);
                                        nuevoRegistro.valor_adic = float.Parse(columnas[51]);
                                        nuevoRegistro.placa_agente = columnas[36];

                                        // Any "S" in field 54 sets polca; otherwise polca keeps
                                        // its default.
                                        if (columnas[54].Contains("S")) nuevoRegistro.polca = true;
                                        nuevoRegistro.infraccion = columnas[55];
                                        nuevoRegistro.vlr_infra = float.Parse(columnas[56]);
                                        
                                        // An "F" in field 58 marks fotomulta with no notification
                                        // date. Otherwise an "S" in field 57 marks fotomulta and
                                        // reads field 58 as the notification date. If that date
                                        // fails to parse, the whole line is skipped.
                                        if (columnas[58].Contains("F")) 
                                        {
                                            nuevoRegistro.fotomulta = true;    
                                        }
                                        else if (columnas[57].Contains("S")) 
                                        {
                                            nuevoRegistro.fotomulta = true;
                                            nuevoRegistro.fecha_not = DateTime.Parse(columnas[58]);
                                        }
                                        // One awaited service call per line; the row is added
                                        // before the counter moves.
                                        await ImportServices.Add(nuevoRegistro);
                                        // Counts only rows handed to Add. StateHasChanged after
                                        // each row makes the bar advance while the loop is still
                                        // running.
                                        value = value + 1;
                                        StateHasChanged();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Per-line failures go only to the console; the user gets
                                        // no dialog for them.
                                        Console.WriteLine($"Error al procesar la línea: {ex.Message}");
                                    }
                                }
                                else
                                {
                                    // Short lines are logged with their full text for diagnosis.
                                    Console.WriteLine("La línea no tiene suficientes columnas: " + linea);
                                }
                            }
                        }
                 
                        Console.WriteLine("Procesamiento del archivo completo.");
                        // Reloads the grid from the service, so it shows what was stored, not what
                        // was parsed.
                        await Mostrar_Plano();
                    }
                    catch (Exception ex)
                    {
                        // Failures opening or reading the file, such as one over maxFileSize,
                        // reach here. Rows added before the failure stay staged.
                        Console.WriteLine($"Error al leer el archivo: {ex.Message}");
                        await DialogService.Alert($"Error al leer el archivo: {ex.Message}", "Importar Plano", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                    }
                }
            }
        }

        /// <summary>
        /// Reads the whole recaudo file into memory with a 512000-byte (500 KiB) cap, then stages
        /// one Recaudo_Externo per line with at least 15 fields.
        /// </summary>
        private async Task Leer_Rec(InputFileChangeEventArgs e)
        {
            {
                if (e?.File != null)
                {
                    var archivo = e.File;

                    // A larger file throws from the read, and this method has no catch around it.
                    using (var stream = archivo.OpenReadStream(maxAllowedSize: 512000))
                    using (var reader = new StreamReader(stream))
                    {
                        string archivotxt = await reader.ReadToEndAsync();
                        // Splitting on '\n' and trimming '\r' per line handles both LF and CRLF
                        // files. A trailing newline yields an empty last piece with one field,
                        // which the length check skips.
                        var archivodividido = archivotxt.Split('\n');

                        // Existing recaudo rows are cleared before any new row is added.
                        ImportServices.DeleteRec();
                        foreach (var linea in archivodividido)
                        {
                       
                            // Dividir la línea por comas
                            string[] columnas = linea.TrimEnd('\r').Split(',');

                            // Lines with fewer than 15 fields are skipped silently, with no log
                            // message here.
                            if (columnas.Length >= 15) // Verificar que haya al menos 15 columnas
                            {
                                try
                                {
                                    // Crear un nuevo registro de recaudo desde las columnas
                                    Recaudo_Externo nuevoRegistro = new Recaudo_Externo();
                                    // Fixed positions: 14 is comparendo, 10 the infractor, 1 the
                                    // date and 2 the time.
                                    nuevoRegistro.comparendo = columnas[14];
                                    nuevoRegistro.infractor = columnas[10];
                                    // Culture-dependent parse; a failure skips this line through
                                    // the catch below.
                                    nuevoRegistro.fecha = DateTime.Parse(columnas[1]);
                                    nuevoRegistro.fecha_real = columnas[3];
                                    nuevoRegistro.hora = columnas[2];
                                    // Fields 6, 7 and 8 must parse as doubles, or the line is
                                    // skipped.
                                    nuevoRegistro.efectivo = double.Parse(columnas[6]);
                                    nuevoRegistro.cheque = double.Parse(columnas[7]);
                                    // The additional value is always set to 0, whatever the file
                                    // contains.
                                    nuevoRegistro.vlr_adicional = 0;
                                    nuevoRegistro.tipo_rec = int.Parse(columnas[11]);
                                    nuevoRegistro.otro = columnas[9];
                                    nuevoRegistro.cod_canal = columnas[4];
                                    nuevoRegistro.divipo = columnas[12];
                                    nuevoRegistro.recaudo = double.Parse(columnas[8]);
                                    nuevoRegistro.descrip = columnas[5];
                                    nuevoRegistro.num_con = columnas[13];
                                     // The grid reloads from the service after every added row, so
                                     // a file of N valid lines triggers N list fetches.
                                     ImportServices.Addrec(nuevoRegistro);
                                     await Mostrar_rec();
                                }
                                catch (Exception ex)
                                {
                                    // Per-line errors go only to the console.
                                    Console.WriteLine($"Error al procesar la línea: {ex.Message}");
                                }
                            }
                        }
                    }

                    Console.WriteLine("Procesamiento del archivo completo.");
                }
            }
        }
        /// <summary>
        /// Only authenticated users get past the first check. An anonymous user sees no dialog and
        /// nothing happens.
        /// </summary>
        private async Task PermisoProcesar()
        {

           var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
           var user = authState.User;

           // A null Identity counts as not authenticated.
           if (user.Identity?.IsAuthenticated ?? false)
           {
               // Access is granted if any role claim equals requiredRole exactly, with a
               // case-sensitive string compare.
               userHasAccess = user.Claims.Any(c =>
                   c.Type == ClaimTypes.Role &&
                   c.Value == requiredRole);

               if (userHasAccess)
               {
                   // Only users who pass both checks reach the confirmation dialog in
                   // Procesar_Comp.
                   await Procesar_Comp();           
               }
               else
               {
                   // Shown to authenticated users without the role; nothing is processed.
                   await dialogService.Alert("No tienes permisos para eliminar documentos", "Permisos Insuficientes");
               }

           }
        }
        
        /// <summary>
        /// Asks for confirmation, swaps the progress bars, runs the service's comparendo
        /// processing, and reports the outcome in an alert.
        /// </summary>
        private async Task Procesar_Comp()
        {

            // Confirm returns null if the dialog is closed without a choice, and only an explicit
            // true goes ahead.
            bool? result = await DialogService.Confirm("Esta seguro..?", "Procear Archivo", new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" });

            if (result == true)
            {

                // The bars are swapped and a render is forced before awaiting the service, so the
                // indeterminate bar shows while the server works.
                bot2 = true;
                bot = false;
                StateHasChanged();
                try
                {
                    // The argument 1 is passed as is; its meaning lies in the service.
                    await ImportServices.Procesa_Comp(1);
                    await DialogService.Alert("Archivo Procesado.", "Importar Plano", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                }
                catch (Exception ex)
                {
                    // Any exception from processing is shown to the user rather than rethrown.
                    await DialogService.Alert($"Error al procesar el archivo: {ex.Message}", "Importar Plano", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                }
                // Outside the try, so the bars are restored after both success and failure.
                bot = true;
                bot2 = false;
                StateHasChanged();
            };
        }

        /// <summary>
        /// Confirms and then calls the service's recaudo processing, with no progress indicator and
        /// no result dialog. Exceptions from the call are not caught here.
        /// </summary>
        private async Task Procesar_Rec()
        {

            bool? result = await DialogService.Confirm("Esta seguro..?", "Procear Archivo", new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" });

            if (result == true)
            {
                await ImportServices.Procesa_Rec(1);
            };
        }

        /// <summary>
        /// Nothing loads on start, so both grids stay empty until a file is imported in this
        /// session, even if rows are already staged.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
        
        }
        /// <summary>
        /// Replaces Itemlist with a fresh list from the service. The new data shows on the render
        /// Blazor runs after the file-change handler completes.
        /// </summary>
        private async Task Mostrar_Plano()
        {
            await ShowLoading();
            Itemlist = await ImportServices.GetList();
            data = Itemlist.AsQueryable();

        }

        private async Task Mostrar_rec()
        {
            await ShowLoading();
            // Runs after every staged recaudo row; see Leer_Rec.
            Itemlistrec = await ImportServices.GetListRec();
            datarec = Itemlistrec.AsQueryable();
        }
        /// <summary>
        /// Sets isLoading, yields once so other work can run, then clears it. By the time this
        /// returns, the flag is already false, so any render after the call passes IsLoading false
        /// to the grids.
        /// </summary>
        async Task ShowLoading()
        {
            isLoading = true;
            await Task.Yield(); 
            isLoading = false;
        }
    }
}
