/*
 * Shows a page at /Coactivospage that lets the user filter records, list them in a grid and then
 * send the same filter to a processing call. The select box sets SelectedItem and, through
 * capturar, turns on the one input group that matches the choice. The bound fields SelectedItem,
 * pcomp, desde, hasta, vig and tran are the shared state: Carga_datos passes them to GetList to
 * fill Itemlist, and Procesar passes the same values to Procesa_Coactivo after a confirm dialog.
 * The two search buttons fill fields from outside. One opens the Busqueda dialog and afterwards
 * reads pcomp from busquedaService. The other loads Tranlist into a modal, and EnviarDatos copies
 * the chosen row into tran.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Procesos_app.Shared.Components;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Procesos_app.Shared.Models;
using Procesos_app.Shared.Services.SCoactivos;


namespace Procesos_app.Pages.PCoctivos
{

    /// <summary>
    /// The page answers the /Coactivospage route, and all of its markup comes from BuildRenderTree
    /// below rather than from a markup file.
    /// </summary>
    [Route("/Coactivospage")]
    public class Pcoactivos :ComponentBase
    {

       /// <summary>
       /// Supplies GetList for the results grid, GetListtran for the modal and Procesa_Coactivo for
       /// the processing button. Blazor fills injected properties before OnInitializedAsync runs,
       /// so every handler can use them.
       /// </summary>
       [Inject]
        private ICoactivosService CoactivoServices { get; set; }

        /// <summary>
        /// Read only after the Busqueda dialog closes: its ObtenerUltimoComparendoCapturado result
        /// is what obtenercompare copies into pcomp.
        /// </summary>
        [Inject]
        private Procesos_app.Shared.Components.ComponentServices.BusquedaService.BusquedaService busquedaService { get; set; }

        /// <summary>
        /// Used for the Busqueda dialog, the confirm step in Procesar and the error and success
        /// alerts.
        /// </summary>
        [Inject]
        private DialogService DialogService { get; set; }
  

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Data source of the main grid. Carga_datos replaces the whole list, and the grid picks up
        /// the new rows on the next render.
        /// </summary>
        public List<Coactivos> Itemlist { get; set; } = new List<Coactivos>();
        /// <summary>
        /// Data source of the modal grid. The modal builds that grid only while this is not null.
        /// </summary>
        public List<Transac_Report> Tranlist { get; set; } = new List<Transac_Report>();
        /// <summary>
        /// Two-way bound to the modal grid's Value in single selection mode, so it holds at most
        /// one row. EnviarDatos reads its first element.
        /// </summary>
        IList<Transac_Report> selectedtran = new List<Transac_Report>();
        /// <summary>
        /// Bound to the Desde date input and sent unchanged to GetList and Procesa_Coactivo. It
        /// starts with the current time of day, but a date picked in the input arrives as that day
        /// at midnight.
        /// </summary>
        public DateTime desde;
        /// <summary>
        /// Bound to the Hasta date input and handled the same way as desde.
        /// </summary>
        public DateTime hasta;
        /// <summary>
        /// Each Is flag feeds the disabled attribute of one input group, so true means the inputs
        /// are locked. For option values 0 to 4, capturar leaves at most one of the four flags
        /// false.
        /// </summary>
        protected bool Isvig { get; set; }
        protected bool Iscomp { get; set; }
        protected bool Isfec { get; set; }
        protected bool Istran { get; set; }
        /// <summary>
        /// Bound to the Comparendo text box, which is limited to 20 characters, and also
        /// overwritten by obtenercompare after a search.
        /// </summary>
        public string pcomp = "";
        /// <summary>
        /// Bound to the Vigencia number input, whose default is set in OnInitializedAsync.
        /// </summary>
        public int vig;
        /// <summary>
        /// Bound to the Transaccion text box and also set by EnviarDatos from the selected modal
        /// row.
        /// </summary>
        public int tran;
        protected int SelectedItem { get; set; }
        /// <summary>
        /// Switches the modal's inline display between block and none. The modal markup is always
        /// rendered, only hidden.
        /// </summary>
        private bool mostrarModal = false;
        /// <summary>
        /// While true, the header row shows an indeterminate progress bar. Procesar sets it around
        /// the processing call.
        /// </summary>
        public bool bot = false;
        private IQueryable<Coactivos> data;
        private IQueryable<Transac_Report> datat;

        /// <summary>
        /// Passed as IsLoading to both grids.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Blazor diffs render frames by the integer sequence numbers given here, so each must stay
        /// a fixed literal that is unique in this method. Computing them or reusing them would make
        /// the diff match the wrong frames. The output is a header section with the filter row and
        /// action buttons, a content section with the results grid, and a modal for transactions.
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
            builder.AddAttribute(9, "class", "col-sm-2");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "form-group");
            builder.AddMarkupContent(12, "<label style=\"font-size:12px\">Opcion</label>\r\n                        ");
            builder.OpenElement(13, "select");
            // The select is not bound to a field. Its change event hands the chosen option value,
            // as a string, to capturar.
            builder.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, capturar));
            builder.AddAttribute(15, "id", "lClaseVehiculo");
            builder.AddAttribute(16, "class", "form-control col-auto");
            builder.AddAttribute(17, "style", " width:180px; font-size: 12px;");
            builder.OpenElement(18, "option");
            // Option values are read with int.Parse in capturar and become SelectedItem. Any new
            // option needs a numeric value and a matching branch there, or no input group gets
            // enabled for it.
            builder.AddAttribute(19, "value", "0");
            builder.AddContent(20, "Todos");
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n                            ");
            builder.OpenElement(22, "option");
            builder.AddAttribute(23, "value", "1");
            builder.AddContent(24, "No. Comparendo");
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n                            ");
            builder.OpenElement(26, "option");
            builder.AddAttribute(27, "value", "2");
            builder.AddContent(28, "Vigencia");
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n                            ");
            builder.OpenElement(30, "option");
            builder.AddAttribute(31, "value", "3");
            builder.AddContent(32, "Fecha Comparendo");
            builder.CloseElement();
            builder.AddMarkupContent(33, "\r\n                            ");
            builder.OpenElement(34, "option");
            builder.AddAttribute(35, "value", "4");
            builder.AddContent(36, "No. Transaccion");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(37, "\r\n                  ");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-3");
            builder.AddMarkupContent(40, "<label style=\"font-size:12px\">Comparendo</label>\r\n                        ");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "input-group");
            builder.OpenElement(43, "input");
            builder.AddAttribute(44, "type", "text");
            builder.AddAttribute(45, "maxlength", "20");
            // Enabled only when capturar handles option 1, which clears Iscomp.
            builder.AddAttribute(46, "disabled", Iscomp);
            builder.AddAttribute(47, "class", "form-control col-auto");
            builder.AddAttribute(48, "value", BindConverter.FormatValue(pcomp));
            // The value attribute, this onchange binder and SetUpdatesAttributeName together give
            // two-way binding. pcomp is written when the change event fires, which happens when
            // the box loses focus, not on every keystroke.
            builder.AddAttribute(49, "onchange", EventCallback.Factory.CreateBinder(this, value => pcomp = value, pcomp));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(50, "\r\n                        ");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "input-group-append");
            builder.OpenElement(53, "button");
            builder.AddAttribute(54, "type", "button");
            // Opens the Busqueda dialog. When it closes, ShowBusqueda copies the captured value
            // into pcomp.
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBusqueda));
            builder.AddAttribute(56, "disabled", Iscomp);
            builder.AddAttribute(57, "class", "btn btn-primary");
            builder.AddAttribute(58, "style", "box-shadow:none; border-radius:0; height:28px;");
            builder.AddMarkupContent(59, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\" fill=\"currentColor\" class=\"bi bi-three-dots\" viewBox=\"0 0 16 16\" style=\"margin-top:5px;\"><path d=\"M3 9.5a1.5 1.5 0 1 1 0-3 1.5 1.5 0 0 1 0 3m5 0a1.5 1.5 0 1 1 0-3 1.5 1.5 0 0 1 0 3m5 0a1.5 1.5 0 1 1 0-3 1.5 1.5 0 0 1 0 3\"></path></svg>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(60, "\r\n                ");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "col-1 me-2");
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "form-group");
            builder.AddMarkupContent(65, "<label style=\"font-size:12px\">Desde</label>\r\n                        ");
            builder.OpenElement(66, "input");
            builder.AddAttribute(67, "type", "date");
            builder.AddAttribute(68, "disabled", Isfec);
            builder.AddAttribute(69, "style", "width:125px");
            builder.AddAttribute(70, "class", "form-control col-auto");
            // HTML date inputs exchange values as yyyy-MM-dd, so formatting and parsing both use
            // that pattern with the invariant culture, whatever the server culture is.
            builder.AddAttribute(71, "value", BindConverter.FormatValue(desde, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(72, "onchange", EventCallback.Factory.CreateBinder(this, value => desde = value, desde, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(73, "\r\n                ");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "col-1 ms-4 me-2");
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "form-group");
            builder.AddMarkupContent(78, "<label style=\"font-size:12px\">Hasta</label>\r\n                            ");
            builder.OpenElement(79, "input");
            builder.AddAttribute(80, "type", "date");
            builder.AddAttribute(81, "disabled", Isfec);
            builder.AddAttribute(82, "style", "width:125px");
            builder.AddAttribute(83, "class", "form-control col-auto");
            // Same date format as Desde, so both ends of the range are written and read the same
            // way.
            builder.AddAttribute(84, "value", BindConverter.FormatValue(hasta, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(85, "onchange", EventCallback.Factory.CreateBinder(this, value => hasta = value, hasta, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(86, "\r\n                ");
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "col-1 ms-4");
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "form-group");
            builder.AddMarkupContent(91, "<label style=\"font-size:12px\">Vigencia</label>\r\n                        ");
            builder.OpenElement(92, "input");
            builder.AddAttribute(93, "type", "number");
            builder.AddAttribute(94, "style", "width:80px;");
            builder.AddAttribute(95, "disabled", Isvig);
            builder.AddAttribute(96, "class", "form-control col-auto");
            // The invariant culture keeps the number text independent of the current culture's
            // digit grouping.
            builder.AddAttribute(97, "value", BindConverter.FormatValue(vig, CultureInfo.InvariantCulture));
            builder.AddAttribute(98, "onchange", EventCallback.Factory.CreateBinder(this, value => vig = value, vig, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(99, "\r\n                ");
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "col-3");
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "form-group");
            builder.AddMarkupContent(104, "<label style=\"font-size:12px\">Transaccion</label>\r\n                        ");
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "input-group");
            builder.OpenElement(107, "input");
            builder.AddAttribute(108, "type", "text");
            builder.AddAttribute(109, "disabled", Istran);
            builder.AddAttribute(110, "style", "width:50px");
            builder.AddAttribute(111, "class", "form-control col-auto");
            // No culture is passed here, so the int is formatted and parsed with the current
            // culture.
            builder.AddAttribute(112, "value", BindConverter.FormatValue(tran));
            builder.AddAttribute(113, "onchange", EventCallback.Factory.CreateBinder(this, value => tran = value, tran));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(114, "\r\n                            ");
            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "input-group-append");
            builder.OpenElement(117, "button");
            builder.AddAttribute(118, "type", "button");
            // Loads the transaction list and shows the modal. Picking a row there and pressing
            // Seleccionar fills tran.
            builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Muestra_tran));
            builder.AddAttribute(120, "disabled", Istran);
            builder.AddAttribute(121, "class", "btn btn-primary");
            builder.AddAttribute(122, "style", "box-shadow:none; border-radius:0; height:28px;");
            builder.AddMarkupContent(123, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\" fill=\"currentColor\" class=\"bi bi-three-dots\" viewBox=\"0 0 16 16\" style=\"margin-top:5px;\"><path d=\"M3 9.5a1.5 1.5 0 1 1 0-3 1.5 1.5 0 0 1 0 3m5 0a1.5 1.5 0 1 1 0-3 1.5 1.5 0 0 1 0 3m5 0a1.5 1.5 0 1 1 0-3 1.5 1.5 0 0 1 0 3\"></path></svg>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(124, "\r\n            <hr>\r\n            ");
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "row bg-transparent");
            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "class", "col-sm-1");
            builder.OpenElement(129, "button");
            builder.AddAttribute(130, "type", "button");
            builder.AddAttribute(131, "Style", "font-size:12px; border-radius:15px;");
            // Consultar runs Carga_datos with the current option and filter values.
            builder.AddAttribute(132, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Carga_datos));
            builder.AddAttribute(133, "class", "btn btn-dark");
            builder.AddMarkupContent(134, "\r\n                        Consultar\r\n                    ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(135, "\r\n                ");
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "col-sm-3 ms-2");
            builder.OpenElement(138, "button");
            builder.AddAttribute(139, "type", "button");
            builder.AddAttribute(140, "Style", "font-size:12px; border-radius:15px;");
            // Runs Procesar, which sends the same six values as Consultar after the user confirms.
            builder.AddAttribute(141, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Procesar));
            builder.AddAttribute(142, "class", "btn btn-danger");
            builder.AddMarkupContent(143, "\r\n                        Pasar a Coactivo\r\n                    ");
            builder.CloseElement();
            builder.CloseElement();
            // The bar exists in the tree only while bot is true. Value 100 together with
            // Indeterminate mode gives a moving bar with no percentage shown.
            if (bot)
            {
                builder.OpenElement(144, "div");
                builder.AddAttribute(145, "class", "col ms-2 mt-2 p-0");
                builder.OpenComponent<RadzenProgressBar>(146);
                builder.AddAttribute(147, "Value", 100d);
                builder.AddAttribute(148, "ShowValue", false);
                builder.AddAttribute(149, "Mode", ProgressBarMode.Indeterminate);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(150, "\r\n    ");
            builder.OpenElement(151, "section");
            builder.AddAttribute(152, "class", "content");
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "container-fluid");
            builder.OpenElement(155, "div");
            builder.AddAttribute(156, "class", "row");
            builder.OpenElement(157, "div");
            builder.AddAttribute(158, "class", "col-12");
            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "card");
            builder.AddMarkupContent(161, "<div class=\"card-header p-0\" style=\"background-color:#112366;  height: 31px;\"><h5 class=\"card-title ms-2 mt-1\" style=\"color:white\">Comparendos para Coactivo</h5></div>\r\n                        ");
            builder.OpenElement(162, "div");
            builder.AddAttribute(163, "class", "card-body  mt-1");
            // The main grid pages 8 rows at a time and combines column filters with Or. Its rows
            // come straight from Itemlist.
            builder.OpenComponent<RadzenDataGrid<Coactivos>>(164);
            builder.AddAttribute(165, "AllowFiltering", true);
            builder.AddAttribute(166, "AllowColumnResize", true);
            builder.AddAttribute(167, "AllowAlternatingRows", false);
            builder.AddAttribute(168, "FilterMode", FilterMode.SimpleWithMenu);
            builder.AddAttribute(169, "AllowGrouping", false);
            builder.AddAttribute(170, "AllowSorting", true);
            builder.AddAttribute(171, "PageSize", 8);
            builder.AddAttribute(172, "AllowPaging", true);
            builder.AddAttribute(173, "PagerHorizontalAlign", HorizontalAlign.Left);
            builder.AddAttribute(174, "Data", Itemlist);
            builder.AddAttribute(175, "ColumnWidth", "350px");
            builder.AddAttribute(176, "LogicalFilterOperator", LogicalFilterOperator.Or);
            builder.AddAttribute(177, "ShowPagingSummary", true);
            builder.AddAttribute(178, "IsLoading", isLoading);
            // Radzen resolves each Property string by member name on Coactivos, so every string
            // must match a property name exactly.
            builder.AddAttribute(179, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(180);
                columns.AddAttribute(181, "Property", "id");
                columns.AddAttribute(182, "Title", "Expediente");
                columns.AddAttribute(183, "Frozen", true);
                columns.AddAttribute(184, "Width", "130px");
                columns.AddAttribute(185, "Filterable", true);
                columns.AddAttribute(186, "HeaderCssClass", "rz-background-color-primary-lighter");
                columns.CloseComponent();
                columns.AddMarkupContent(187, "\r\n                                    ");
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(188);
                columns.AddAttribute(189, "Property", "comparendo");
                columns.AddAttribute(190, "Title", "Comparendo");
                columns.AddAttribute(191, "Frozen", true);
                columns.AddAttribute(192, "Width", "210px");
                columns.AddAttribute(193, "Filterable", false);
                columns.AddAttribute(194, "HeaderCssClass", "rz-background-color-primary-lighter");
                columns.CloseComponent();
                columns.AddMarkupContent(195, "\r\n                                    ");
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(196);
                columns.AddAttribute(197, "Property", "fecha_comp");
                columns.AddAttribute(198, "Title", "Fecha");
                columns.AddAttribute(199, "Width", "120px");
                columns.AddAttribute(200, "Filterable", false);
                columns.AddAttribute(201, "HeaderCssClass", "rz-background-color-primary-lighter");
                columns.CloseComponent();
                columns.AddMarkupContent(202, "\r\n                                    ");
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(203);
                columns.AddAttribute(204, "Property", "cedula");
                columns.AddAttribute(205, "Title", "Cédula");
                columns.AddAttribute(206, "Width", "140px");
                columns.AddAttribute(207, "HeaderCssClass", "rz-background-color-primary-lighter");
                columns.CloseComponent();
                columns.AddMarkupContent(208, "\r\n                                    ");
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(209);
                columns.AddAttribute(210, "Property", "nombres");
                columns.AddAttribute(211, "Title", "Nombre Infraactor");
                columns.AddAttribute(212, "Width", "280px");
                columns.AddAttribute(213, "Filterable", false);
                columns.AddAttribute(214, "HeaderCssClass", "rz-background-color-primary-lighter");
                columns.CloseComponent();
                columns.AddMarkupContent(215, "\r\n                                    ");
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(216);
                columns.AddAttribute(217, "Property", "infraccion");
                columns.AddAttribute(218, "Title", "Infracción");
                columns.AddAttribute(219, "Width", "110px");
                columns.AddAttribute(220, "Filterable", false);
                columns.AddAttribute(221, "HeaderCssClass", "rz-background-color-primary-lighter");
                columns.CloseComponent();
                columns.AddMarkupContent(222, "\r\n                                    ");
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(223);
                columns.AddAttribute(224, "Property", "fecha_mdto");
                columns.AddAttribute(225, "Title", "Fecha Mandanmiento");
                columns.AddAttribute(226, "Frozen", true);
                columns.AddAttribute(227, "Filterable", false);
                columns.AddAttribute(228, "Width", "160px");
                columns.AddAttribute(229, "HeaderCssClass", "rz-background-color-primary-lighter");
                columns.CloseComponent();
                columns.AddMarkupContent(230, "\r\n                                    ");
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(231);
                columns.AddAttribute(232, "Property", "valor");
                columns.AddAttribute(233, "Title", "Valor");
                columns.AddAttribute(234, "Width", "160px");
                columns.AddAttribute(235, "Filterable", false);
                columns.AddAttribute(236, "HeaderCssClass", "rz-background-color-primary-lighter");
                // The "C" format uses the current culture; for example, 1500 under en-US renders
                // as $1,500.00.
                columns.AddAttribute(237, "Template", (RenderFragment<Coactivos>)(item => cell =>
                {
                    cell.OpenElement(238, "span");
                    cell.AddContent(239, item.valor.ToString("C"));
                    cell.CloseElement();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(240, "\r\n                                    ");
                // This column has no Property or Template, so its 80px cells stay empty.
                columns.OpenComponent<RadzenDataGridColumn<Coactivos>>(241);
                columns.AddAttribute(242, "Width", "80px");
                columns.AddAttribute(243, "Filterable", false);
                columns.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(244, "\r\n\r\n\r\n");
            builder.OpenElement(245, "div");
            builder.AddAttribute(246, "class", "modal rz-secondary-lightlight");
            builder.AddAttribute(247, "id", "detalleModal");
            builder.AddAttribute(248, "tabindex", "-1");
            // Only this inline style hides or shows the modal, so closing it keeps the grid and
            // its selection in the tree.
            builder.AddAttribute(249, "style", "display: " + (mostrarModal ? "block" : "none") + ";");
            builder.OpenElement(250, "div");
            builder.AddAttribute(251, "class", "modal-dialog modal-lg");
            builder.AddAttribute(252, "style", "border-radius: 30px; box-shadow: 0px 8px 16px rgba(12, 12, 12, 0.8);");
            builder.OpenElement(253, "div");
            builder.AddAttribute(254, "class", "modal-content");
            builder.AddAttribute(255, "style", "border-radius:30px;");
            builder.OpenElement(256, "div");
            builder.AddAttribute(257, "class", "modal-header text-white ");
            builder.AddAttribute(258, "style", "background-color: #112366; border-radius: 30px 30px 0 0; overflow: hidden; height:40px;");
            builder.AddMarkupContent(259, "<h5 class=\"modal-title\">Transacciones Generadas</h5>\r\n                ");
            builder.OpenElement(260, "button");
            builder.AddAttribute(261, "type", "button");
            builder.AddAttribute(262, "class", "close");
            builder.AddAttribute(263, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CerrarModal));
            builder.AddMarkupContent(264, "<span>&times;</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(265, "\r\n            ");
            builder.OpenElement(266, "div");
            builder.AddAttribute(267, "class", "modal-body bg-light bg-gradient");
            // When Tranlist is null the modal body is left empty instead of building a grid with
            // no data.
            if (Tranlist != null)
            {
                builder.OpenComponent<RadzenDataGrid<Transac_Report>>(268);
                builder.AddAttribute(269, "AllowFiltering", true);
                builder.AddAttribute(270, "AllowColumnResize", true);
                builder.AddAttribute(271, "AllowAlternatingRows", false);
                builder.AddAttribute(272, "FilterMode", FilterMode.SimpleWithMenu);
                builder.AddAttribute(273, "AllowGrouping", false);
                builder.AddAttribute(274, "AllowSorting", true);
                builder.AddAttribute(275, "PageSize", 8);
                builder.AddAttribute(276, "AllowPaging", true);
                builder.AddAttribute(277, "PagerHorizontalAlign", HorizontalAlign.Left);
                builder.AddAttribute(278, "Data", Tranlist);
                builder.AddAttribute(279, "ColumnWidth", "350px");
                // Single selection together with Value and ValueChanged keeps selectedtran at zero
                // or one row.
                builder.AddAttribute(280, "SelectionMode", DataGridSelectionMode.Single);
                builder.AddAttribute(281, "LogicalFilterOperator", LogicalFilterOperator.Or);
                builder.AddAttribute(282, "ShowPagingSummary", true);
                builder.AddAttribute(283, "IsLoading", isLoading);
                builder.AddAttribute(284, "Value", selectedtran);
                builder.AddAttribute(285, "ValueChanged", EventCallback.Factory.Create<IList<Transac_Report>>(this, value => selectedtran = value));
                builder.AddAttribute(286, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<RadzenDataGridColumn<Transac_Report>>(287);
                    columns.AddAttribute(288, "Property", "transaccion");
                    columns.AddAttribute(289, "Title", "Transacción");
                    columns.AddAttribute(290, "Frozen", true);
                    columns.AddAttribute(291, "Width", "190px");
                    columns.AddAttribute(292, "Filterable", false);
                    columns.AddAttribute(293, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columns.CloseComponent();
                    columns.AddMarkupContent(294, "\r\n                            ");
                    columns.OpenComponent<RadzenDataGridColumn<Transac_Report>>(295);
                    columns.AddAttribute(296, "Property", "fecha");
                    columns.AddAttribute(297, "Title", "Fecha");
                    columns.AddAttribute(298, "Width", "120px");
                    columns.AddAttribute(299, "Filterable", false);
                    columns.AddAttribute(300, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columns.CloseComponent();
                    columns.AddMarkupContent(301, "\r\n                            ");
                    columns.OpenComponent<RadzenDataGridColumn<Transac_Report>>(302);
                    // The Cantidad column reads the member named No on Transac_Report.
                    columns.AddAttribute(303, "Property", "No");
                    columns.AddAttribute(304, "Title", "Cantidad");
                    columns.AddAttribute(305, "Width", "160px");
                    columns.AddAttribute(306, "Filterable", false);
                    columns.AddAttribute(307, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columns.CloseComponent();
                    columns.AddMarkupContent(308, "\r\n                            ");
                    columns.OpenComponent<RadzenDataGridColumn<Transac_Report>>(309);
                    columns.AddAttribute(310, "Width", "80px");
                    columns.AddAttribute(311, "Filterable", false);
                    columns.AddAttribute(312, "HeaderCssClass", "rz-background-color-primary-lighter");
                    columns.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.AddMarkupContent(313, "\r\n            ");
            builder.OpenElement(314, "div");
            builder.AddAttribute(315, "class", "modal-footer");
            builder.OpenElement(316, "div");
            builder.AddAttribute(317, "class", "row");
            builder.OpenElement(318, "div");
            builder.AddAttribute(319, "class", "col-6");
            builder.OpenElement(320, "button");
            builder.AddAttribute(321, "type", "button");
            builder.AddAttribute(322, "Style", "font-size:12px; border-radius:15px;");
            builder.AddAttribute(323, "class", "btn btn-secondary");
            builder.AddAttribute(324, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CerrarModal));
            builder.AddContent(325, "Cerrar");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(326, "\r\n                    ");
            builder.OpenElement(327, "div");
            builder.AddAttribute(328, "class", "col-6");
            builder.OpenElement(329, "button");
            builder.AddAttribute(330, "type", "button");
            builder.AddAttribute(331, "Style", "font-size:12px; border-radius:15px;");
            builder.AddAttribute(332, "class", "btn btn-primary bg-success text-white");
            // Seleccionar runs EnviarDatos, which copies the chosen transaction into tran and
            // closes the modal.
            builder.AddAttribute(333, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EnviarDatos));
            builder.AddMarkupContent(334, "<span>Seleccionar</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            Isfec = true;
            Isvig = true;
            Iscomp = true;
            Istran = true;
            vig = 2023;
            desde = System.DateTime.Now;
            hasta = System.DateTime.Now;
        }

        /// <summary>
        /// Fetches transactions, stores them for the modal grid and opens the modal. A failure in
        /// GetListtran is not caught here, so the modal stays closed.
        /// </summary>
        private async Task Muestra_tran()
        {
            await ShowLoading();
          
            // The arguments are fixed; this lookup does not depend on any filter field.
            Tranlist = await CoactivoServices.GetListtran("P", 1);
  
            datat = Tranlist.AsQueryable();
          
            
            // Setting the flag and asking for a render makes the modal appear with the new rows.
            MostrarModal();
            StateHasChanged();
        }
        private async Task EnviarDatos()
        {


            try
            {
                // With nothing selected, nothing changes and the modal stays open.
                if (selectedtran != null && selectedtran.Any())
                {
                    // Only the first selected row is used, and with single selection it is the
                    // only one.
                    tran = selectedtran[0].transaccion;
                    mostrarModal = false;
                    StateHasChanged();

                }

            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al asignar comparendo: {ex.Message}");
            }
        }
        /// <summary>
        /// Hides the modal without touching tran or selectedtran, so Cerrar and the close cross
        /// both leave the current filter as it was.
        /// </summary>
        private void CerrarModal()
        {
            mostrarModal = false;
        }

        /// <summary>
        /// Only sets the flag. The caller must render afterwards, as Muestra_tran does, for the
        /// modal to appear.
        /// </summary>
        public void MostrarModal()
        {
            mostrarModal = true;
        }

        /// <summary>
        /// Maps the chosen option to the four Is flags. Option 0 disables everything, and each of
        /// options 1 to 4 enables exactly one input group.
        /// </summary>
        private async Task capturar(ChangeEventArgs e)
        {

            // e.Value comes from the option value attributes above, which are all digit strings,
            // so int.Parse receives "0" to "4".
            SelectedItem = int.Parse((string)e.Value);

            if (SelectedItem == 0)
            {
                Isfec = true;
                Isvig = true;
                Iscomp = true;
                Istran = true;
            }
            // Option 3: only the Desde and Hasta date inputs are enabled.
            if (SelectedItem == 3)
            {
                Isfec = false;
                Isvig = true;
                Iscomp = true;
                Istran = true;
            }
            // Option 2: only the Vigencia input is enabled.
            if (SelectedItem == 2)
            {
                Isfec = true;
                Isvig = false;
                Iscomp = true;
                Istran = true;
            }
            // Option 1: only the Comparendo text box and its search button are enabled.
            if (SelectedItem == 1)
            {
                Isfec = true;
                Isvig = true;
                Iscomp = false;
                Istran = true;
            }
            // Option 4: only the Transaccion text box and its list button are enabled.
            if (SelectedItem == 4)
            {
                Isfec = true;
                Isvig = true;
                Iscomp = true;
                Istran = false;
            }

        }
        /// <summary>
        /// Sets isLoading, yields once and clears it again, so when the caller continues with its
        /// service call isLoading is already false.
        /// </summary>
        private async Task ShowLoading()
        {
            isLoading = true;
            await Task.Yield();
            isLoading = false;
        }
        /// <summary>
        /// Runs the listing query with the current option and all filter values. On failure the
        /// error is shown in an alert, and Itemlist keeps the previous results.
        /// </summary>
        private async Task Carga_datos()
        {
            try
            {
                
                // The following GetList call gets all six filter values whatever the option.
                // Disabled inputs still hold their last values and are sent too.
                await ShowLoading();
                // On success the old Itemlist is replaced entirely. If the call throws, the catch
                // below runs and Itemlist is not reassigned.
                Itemlist = await CoactivoServices.GetList(SelectedItem, pcomp, desde, hasta, vig,tran);
                data = Itemlist.AsQueryable();


       

            }
            catch (Exception ex)
            {
                // The message goes to the console and also to an alert that the user must dismiss.
                Console.WriteLine("Error en getresoluciones: " + ex.Message);
                await DialogService.Alert("Error en la consulta: " + ex.Message, "Coactivo", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
            }

        }



        /// <summary>
        /// Asks for confirmation, then calls Procesa_Coactivo with the same filter values Consultar
        /// uses, showing the progress bar until the outcome alert is dismissed.
        /// </summary>
        private async Task Procesar()
        {


            // Confirm gives true for Si, false for No and null when the dialog is closed
            // otherwise. Only true goes on.
            bool? result = await DialogService.Confirm("Esta seguro..?", "Pasar a Coactivo", new ConfirmOptions() { OkButtonText = "Si", Style = "border-radius:30px; height:220px; width:60em;", CancelButtonText = "No" });
            if (result == true)
            {
                try
                {
                    // The handler has already passed its first await, so Blazor will not re-render
                    // on its own before the long call. The explicit StateHasChanged is what makes
                    // the progress bar appear.
                    bot = true;
                    StateHasChanged();
                    await CoactivoServices.Procesa_Coactivo(SelectedItem, pcomp, desde, hasta, vig, tran);
                    // The success alert is awaited before bot is cleared, so the bar keeps running
                    // until the user presses Ok.
                    await DialogService.Alert("Archivo Procesado.", "Coactivo", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                    bot = false;
                    StateHasChanged();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error al generar acuerdo: " + ex.Message);
                    await DialogService.Alert("Error al pasar a coactivo: " + ex.Message, "Coactivo", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                    // The failure path also clears bot and re-renders, so the bar never stays on
                    // after an error.
                    bot = false;
                    StateHasChanged();
                }
            }



        }


        /// <summary>
        /// Copies the value most recently captured by the Busqueda dialog into pcomp. Any exception
        /// from the service is only logged, and pcomp then keeps its previous value.
        /// </summary>
        private async Task obtenercompare()
        {

            try
            {
                // Whatever the service returns, including null, is assigned to pcomp unchanged.
                var result = busquedaService.ObtenerUltimoComparendoCapturado();

                pcomp = result;
                Console.WriteLine("result es: " + result);


            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al asignar comparendo: {ex.Message}");
            }

        }
        /// <summary>
        /// OpenAsync completes only when the dialog closes, so the lookup below runs after the user
        /// has finished searching. No parameters are passed to the dialog, and its return value is
        /// ignored.
        /// </summary>
        private async Task ShowBusqueda()
        {

            await DialogService.OpenAsync<Shared.Components.Busqueda>("Busqueda Comparendos Por Cédula", new Dictionary<string, object>(), new DialogOptions { Width = "770px", Height = "500px", Style = "border-radius:30px;", Draggable = true, CssClass = "rz-secondary-lighter" });
            // obtenercompare contains no await, so it finishes synchronously here. The render that
            // follows this handler therefore shows the new pcomp.
            obtenercompare();
        }

        

    }
}
