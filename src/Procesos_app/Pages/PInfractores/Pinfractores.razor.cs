/*
 * Builds, by hand in a render tree, a page that lists offenders in a paged, filterable Radzen grid
 * and edits or adds them in a form modal shown with an inline display style. OnInitializedAsync
 * checks the "UpdatePolicy" authorization, stores the result in userHasAccess and loads at most
 * eight records from IinfractoresService into the list the grid is bound to. The search button
 * replaces that list with the service's results for the typed document number. The "Editar" button
 * on a row and the header add button both open the modal; esModoEditar then picks whether the
 * footer button calls Actualizar or Agregar on the shared infractoresobj. Actualizar checks the
 * same policy again before it saves and reports failures in a DialogService alert.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Radzen;
using Radzen.Blazor;
using Procesos_app.Models;
using Procesos_app.Shared.Services.SInfractores;
using Microsoft.JSInterop;
using static Procesos_app.Models.Usuarios;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Routing;
using Npgsql;
namespace Procesos_app.Pages.PInfractores;
/// <summary>
/// The component is reachable at "/Infractores".
/// </summary>
[Route("/Infractores")]

public class Pinfractores : ComponentBase
{
    [Inject]
    private IAuthorizationService AuthorizationService { get; set; }

    [Inject]
    private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

    [Inject]
    private IJSRuntime js { get; set; }

    /// <summary>
    /// Radzen dialog service used by Actualizar for error and permission alerts.
    /// </summary>
    [Inject]
    private DialogService dialogService { get; set; }

    /// <summary>
    /// Data service that every read and write on this page goes through: GetAll,
    /// GetInfractoresByCedula, Add and EditInfractores.
    /// </summary>
    [Inject]
    IinfractoresService InfractoresService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Rows bound to the grid's Data. It stays null if GetAll returns null or an empty list, and
    /// findbycedula replaces it with a new list.
    /// </summary>
    private List<Infractores> infractores { get; set; }

    /// <summary>
    /// Queryable view over the list loaded at startup. findbycedula does not reassign it.
    /// </summary>
    private IQueryable<Infractores> data;

    /// <summary>
    /// The record the modal form is bound to. It starts as an empty object so the form can render
    /// before anything is chosen.
    /// </summary>
    private Infractores infractoresobj = new Infractores();

    /// <summary>
    /// Drives the modal's inline "display" style: true renders it as block, false as none.
    /// </summary>
    private bool mostrarModal = false;
    /// <summary>
    /// Search text bound to the header input. It is passed unchanged to GetInfractoresByCedula.
    /// </summary>
    private string? buscarnit;

    /// <summary>
    /// Hand-written render tree. The integer passed to each builder call is a sequence number that
    /// the renderer diffs by, so each call site keeps its own fixed number between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-12");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card-header p-0");
        builder.AddAttribute(10, "style", "background-color: #112366; height: 41px;");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "row ps-1");
        // Static header title. It is emitted as raw markup because it never changes.
        builder.AddMarkupContent(13, "<div class=\"col-8 mt-2 p-0\"><h5 class=\"card-title  ms-3\" style=\"color:white\">Infractores</h5></div>\r\n                                    ");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "col-md-3 mt-2");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "input-group input-group-sm ");
        builder.OpenElement(18, "input");
        builder.AddAttribute(19, "type", "text");
        builder.AddAttribute(20, "id", "buscarnit");
        builder.AddAttribute(21, "name", "searchString");
        builder.AddAttribute(22, "class", "form-control float-right mb-2  ms-5");
        builder.AddAttribute(23, "placeholder", "Buscar por cédula");
        // Two-way binding: the value attribute shows buscarnit, and the change binder writes it
        // back when the input raises "change" (commit or blur), not on every keystroke.
        builder.AddAttribute(24, "value", BindConverter.FormatValue(buscarnit));
        builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => buscarnit = value, buscarnit));
        // Tells the renderer that the "onchange" handler updates the "value" attribute, so the
        // diff does not overwrite what the user typed.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(26, "\r\n                                            ");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "input-group-append mb-2");
        builder.OpenElement(29, "button");
        builder.AddAttribute(30, "type", "button");
        // The search runs only on this button click. Editing the text alone does not re-query.
        builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, findbycedula));
        builder.AddAttribute(32, "class", "bg-white border-0 h-100");
        builder.AddMarkupContent(33, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\" fill=\"primary\" class=\"bi bi-search\" viewBox=\"0 0 16 16\"><path d=\"M11.742 10.344a6.5 6.5 0 1 0-1.397 1.398h-.001c.03.04.062.078.098.115l3.85 3.85a1 1 0 0 0 1.415-1.414l-3.85-3.85a1.007 1.007 0 0 0-.115-.1zM12 6.5a5.5 5.5 0 1 1-11 0 5.5 5.5 0 0 1 11 0z\"></path></svg>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n                                    ");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "ms-4 col p-0");
        builder.AddAttribute(37, "style", "margin-top: 0.5em;");
        // userHasAccess is false until OnInitializedAsync finishes the policy check, so any render
        // before that leaves the add button out.
        if (userHasAccess)
        {
            builder.OpenComponent<RadzenButton>(38);
            builder.AddAttribute(39, "type", "button");
            builder.AddAttribute(40, "Icon", "add");
            builder.AddAttribute(41, "Size", ButtonSize.Small);
            builder.AddAttribute(42, "ButtonStyle", ButtonStyle.Primary);
            builder.AddAttribute(43, "class", "rz-border-radius-1");
            // Opens the modal in add mode. MostrarModal(false) replaces infractoresobj with a new
            // empty object.
            builder.AddAttribute(44, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => MostrarModal(false)));
            builder.AddAttribute(45, "Style", "margin-top: -2%;");
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(46, "\r\n                        ");
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "card-body  mt-1");
        // Grid over infractores with column filtering, sorting, resizing and paging.
        builder.OpenComponent<RadzenDataGrid<Infractores>>(49);
        builder.AddAttribute(50, "AllowFiltering", true);
        builder.AddAttribute(51, "AllowColumnResize", true);
        builder.AddAttribute(52, "AllowAlternatingRows", false);
        builder.AddAttribute(53, "FilterMode", FilterMode.SimpleWithMenu);
        builder.AddAttribute(54, "AllowGrouping", false);
        builder.AddAttribute(55, "AllowSorting", true);
        // Eight rows per page. Since startup loads at most eight rows, the first load fits on one
        // page.
        builder.AddAttribute(56, "PageSize", 8);
        builder.AddAttribute(57, "AllowPaging", true);
        builder.AddAttribute(58, "PagerHorizontalAlign", HorizontalAlign.Left);
        builder.AddAttribute(59, "Data", infractores);
        builder.AddAttribute(60, "ColumnWidth", "350px");
        // Filters on different columns are combined with OR, so a row shows if it matches any
        // active column filter.
        builder.AddAttribute(61, "LogicalFilterOperator", LogicalFilterOperator.Or);
        builder.AddAttribute(62, "ShowPagingSummary", true);
        // Shows the grid's loading indicator while isLoading is true. ShowLoading sets it only
        // briefly.
        builder.AddAttribute(63, "IsLoading", isLoading);
        // Column definitions rendered as child content of the grid.
        builder.AddAttribute(64, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<RadzenDataGridColumn<Infractores>>(65);
            // Property names are strings that the grid resolves on Infractores, so they must match
            // the model's property names exactly.
            columns.AddAttribute(66, "Property", "cedula");
            columns.AddAttribute(67, "Title", "Documento");
            // Document and name columns are frozen and stay visible when the grid scrolls
            // sideways.
            columns.AddAttribute(68, "Frozen", true);
            columns.AddAttribute(69, "Width", "140px");
            columns.AddAttribute(70, "Filterable", true);
            columns.AddAttribute(71, "HeaderCssClass", "rz-background-color-primary-lighter");
            columns.CloseComponent();
            columns.AddMarkupContent(72, "\r\n                                    ");
            columns.OpenComponent<RadzenDataGridColumn<Infractores>>(73);
            columns.AddAttribute(74, "Property", "nombre");
            columns.AddAttribute(75, "Title", "Nombre");
            columns.AddAttribute(76, "Frozen", true);
            columns.AddAttribute(77, "Width", "160px");
            columns.AddAttribute(78, "Filterable", true);
            columns.AddAttribute(79, "HeaderCssClass", "rz-background-color-primary-lighter");
            columns.CloseComponent();
            columns.AddMarkupContent(80, "\r\n                            ");
            columns.OpenComponent<RadzenDataGridColumn<Infractores>>(81);
            columns.AddAttribute(82, "Property", "apellidos");
            columns.AddAttribute(83, "Title", "Apellidos");
            columns.AddAttribute(84, "Width", "160px");
            columns.AddAttribute(85, "HeaderCssClass", "rz-background-color-primary-lighter");
            columns.CloseComponent();
            columns.AddMarkupContent(86, "\r\n                                    ");
            columns.OpenComponent<RadzenDataGridColumn<Infractores>>(87);
            columns.AddAttribute(88, "Property", "direccion");
            columns.AddAttribute(89, "Filterable", false);
            columns.AddAttribute(90, "Title", "Dirección");
            columns.AddAttribute(91, "Width", "200px");
            columns.AddAttribute(92, "HeaderCssClass", "rz-background-color-primary-lighter");
            columns.CloseComponent();
            columns.AddMarkupContent(93, "\r\n                                   ");
            columns.OpenComponent<RadzenDataGridColumn<Infractores>>(94);
            columns.AddAttribute(95, "Property", "tel");
            columns.AddAttribute(96, "Title", "Teléfono");
            columns.AddAttribute(97, "Width", "80px");
            columns.AddAttribute(98, "Filterable", false);
            columns.AddAttribute(99, "HeaderCssClass", "rz-background-color-primary-lighter");
            columns.CloseComponent();
            columns.AddMarkupContent(100, "\r\n                                    ");
            columns.OpenComponent<RadzenDataGridColumn<Infractores>>(101);
            columns.AddAttribute(102, "Property", "correo");
            columns.AddAttribute(103, "Title", "Email");
            columns.AddAttribute(104, "Width", "130px");
            columns.AddAttribute(105, "Filterable", false);
            columns.AddAttribute(106, "HeaderCssClass", "rz-background-color-primary-lighter");
            columns.CloseComponent();
            columns.AddMarkupContent(107, "\r\n                                    ");
            // Action column with no bound property. The template below supplies its content.
            columns.OpenComponent<RadzenDataGridColumn<Infractores>>(108);
            columns.AddAttribute(109, "Width", "80px");
            columns.AddAttribute(110, "Filterable", false);
            columns.AddAttribute(111, "FilterValue", false);
            columns.AddAttribute(112, "HeaderCssClass", "rz-background-color-primary-lighter");
            // Row template: "infractor" is the row's item, captured separately for each rendered
            // row.
            columns.AddAttribute(113, "Template", (RenderFragment<Infractores>)(infractor => cell =>
            {
                cell.OpenElement(114, "button");
                cell.AddAttribute(115, "type", "button");
                cell.AddAttribute(116, "style", "font-size:12px; border-radius: 15px; height: 30px; display: flex; align-items: center;");
                cell.AddAttribute(117, "class", "btn btn-primary");
                // Each row's button passes its own row item to EditarInfractor, which switches to
                // edit mode and shows the modal.
                cell.AddAttribute(118, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditarInfractor(infractor)));
                cell.AddMarkupContent(119, "\r\n                                            Editar\r\n                                        ");
                cell.CloseElement();
            }));
            columns.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(120, "\r\n   \r\n\r\n");
        // Modal markup that stays in the render tree at all times. It shows or hides only through
        // the inline style, with no JavaScript modal calls.
        builder.OpenElement(121, "div");
        builder.AddAttribute(122, "class", "modal rz-secondary-lightlight");
        builder.AddAttribute(123, "id", "detalleModal");
        builder.AddAttribute(124, "tabindex", "-1");
        // mostrarModal true gives "display: block;", and false gives "display: none;".
        builder.AddAttribute(125, "style", "display: " + (mostrarModal ? "block" : "none") + ";");
        builder.OpenElement(126, "div");
        builder.AddAttribute(127, "class", "modal-dialog modal-lg");
        builder.AddAttribute(128, "style", "border-radius: 30px; box-shadow: 0px 8px 16px rgba(12, 12, 12, 0.8);");
        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "modal-content");
        builder.AddAttribute(131, "style", "border-radius:30px;");
        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "modal-header text-white ");
        builder.AddAttribute(134, "style", "background-color: #3679D3; border-radius: 30px 30px 0 0; overflow: hidden; height:40px;");
        builder.AddMarkupContent(135, "<h5 class=\"modal-title\">Editando Infractor</h5>\r\n                ");
        builder.OpenComponent<RadzenButton>(136);
        builder.AddAttribute(137, "type", "button");
        builder.AddAttribute(138, "Size", ButtonSize.Small);
        builder.AddAttribute(139, "ButtonStyle", ButtonStyle.Primary);
        builder.AddAttribute(140, "class", "rz-border-radius-1");
        builder.AddAttribute(141, "Style", "margin-top: 1%;");
        // The header "×" button and the footer "Cerrar" button both call CerrarModal.
        builder.AddAttribute(142, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CerrarModal));
        builder.AddAttribute(143, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(144, "<span>&times;</span>");
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(145, "\r\n            ");
        builder.OpenElement(146, "div");
        builder.AddAttribute(147, "class", "modal-body bg-light bg-gradient");
        // Form fields render only when infractoresobj is not null. MostrarModal replaces a null
        // object before opening.
        if (infractoresobj != null)
        {
            builder.OpenElement(148, "div");
            builder.AddAttribute(149, "class", "row");
            builder.OpenElement(150, "div");
            builder.AddAttribute(151, "class", "col-sm-3");
            builder.OpenElement(152, "div");
            builder.AddAttribute(153, "class", "form-group");
            builder.AddMarkupContent(154, "<label style=\"font-size:12px\">Tipo Identificación</label>\r\n                                ");
            // Identification type dropdown. The value attribute of the chosen option is written
            // into tipo_ident through the change binder.
            builder.OpenElement(155, "select");
            builder.AddAttribute(156, "id", "cars");
            builder.AddAttribute(157, "class", "form-control col-auto");
            builder.AddAttribute(158, "style", "font-weight: bold; font-size:12px");
            builder.AddAttribute(159, "value", BindConverter.FormatValue(infractoresobj.tipo_ident));
            builder.AddAttribute(160, "onchange", EventCallback.Factory.CreateBinder(this, value => infractoresobj.tipo_ident = value, infractoresobj.tipo_ident));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(161, "option");
            builder.AddAttribute(162, "value", "1");
            builder.AddContent(163, "Cedula Ciudadania");
            builder.CloseElement();
            builder.AddMarkupContent(164, "\r\n                                    ");
            builder.OpenElement(165, "option");
            builder.AddAttribute(166, "value", "2");
            builder.AddContent(167, "Tarjeta Identidad");
            builder.CloseElement();
            builder.AddMarkupContent(168, "\r\n                                    ");
            builder.OpenElement(169, "option");
            builder.AddAttribute(170, "value", "3");
            builder.AddContent(171, "Cedula Extranjeria");
            builder.CloseElement();
            builder.AddMarkupContent(172, "\r\n                                    ");
            builder.OpenElement(173, "option");
            builder.AddAttribute(174, "value", "4");
            builder.AddContent(175, "Nit");
            builder.CloseElement();
            builder.AddMarkupContent(176, "\r\n                                    ");
            builder.OpenElement(177, "option");
            builder.AddAttribute(178, "value", "6");
            builder.AddContent(179, "Pasaporte");
            builder.CloseElement();
            builder.AddMarkupContent(180, "\r\n                                    ");
            builder.OpenElement(181, "option");
            builder.AddAttribute(182, "value", "7");
            builder.AddContent(183, "Carnet Diplomatico");
            builder.CloseElement();
            builder.AddMarkupContent(184, "\r\n                                    ");
            builder.OpenElement(185, "option");
            builder.AddAttribute(186, "value", "9");
            builder.AddContent(187, "Cedula Venezolana");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(188, "\r\n                        ");
            builder.OpenElement(189, "div");
            builder.AddAttribute(190, "class", "col-md-8");
            builder.OpenElement(191, "div");
            builder.AddMarkupContent(192, "<label style=\"font-size:12px\">Cédula Infractor</label>\r\n                                ");
            builder.OpenElement(193, "input");
            builder.AddAttribute(194, "type", "text");
            builder.AddAttribute(195, "class", "form-control");
            // Caps the document number at 13 characters in the browser only.
            builder.AddAttribute(196, "maxlength", "13");
            builder.AddAttribute(197, "style", "font-weight: bold;");
            builder.AddAttribute(198, "value", BindConverter.FormatValue(infractoresobj.cedula));
            // Writes the edited document number straight into infractoresobj when the input
            // commits.
            builder.AddAttribute(293, "onchange", EventCallback.Factory.CreateBinder(this, value => infractoresobj.cedula = value, infractoresobj.cedula));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(199, "\r\n                    ");
            builder.OpenElement(200, "div");
            builder.AddAttribute(201, "class", "row");
            builder.OpenElement(202, "div");
            builder.AddAttribute(203, "class", "col");
            builder.AddMarkupContent(204, "<label style=\"font-size:12px\">Nombre Infractor</label>\r\n                            ");
            builder.OpenElement(205, "input");
            builder.AddAttribute(206, "type", "text");
            // Inline browser handler that returns false for three character codes, which makes the
            // browser drop those keystrokes. The same filter is on the surname, email, phone and
            // address inputs.
            builder.AddAttribute(207, "onkeypress", "return (event.charCode != 39 && event.charCode != 34 && event.charCode != 44)");
            builder.AddAttribute(208, "class", "form-control");
            // Browser-side length caps: 30 characters for name and surname, 40 for email and
            // address, 15 for phone.
            builder.AddAttribute(209, "maxlength", "30");
            builder.AddAttribute(210, "value", BindConverter.FormatValue(infractoresobj.nombre));
            builder.AddAttribute(211, "onchange", EventCallback.Factory.CreateBinder(this, value => infractoresobj.nombre = value, infractoresobj.nombre));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(212, "\r\n                        ");
            builder.OpenElement(213, "div");
            builder.AddAttribute(214, "class", "col");
            builder.AddMarkupContent(215, "<label style=\"font-size:12px\">Apellidos:</label>\r\n                            ");
            builder.OpenElement(216, "input");
            builder.AddAttribute(217, "type", "text");
            builder.AddAttribute(218, "onkeypress", "return (event.charCode != 39 && event.charCode != 34 && event.charCode != 44)");
            builder.AddAttribute(219, "class", "form-control");
            builder.AddAttribute(220, "maxlength", "30");
            builder.AddAttribute(221, "value", BindConverter.FormatValue(infractoresobj.apellidos));
            builder.AddAttribute(222, "onchange", EventCallback.Factory.CreateBinder(this, value => infractoresobj.apellidos = value, infractoresobj.apellidos));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(223, "\r\n                    ");
            builder.OpenElement(224, "div");
            builder.AddAttribute(225, "class", "row");
            builder.OpenElement(226, "div");
            builder.AddAttribute(227, "class", "col");
            builder.AddMarkupContent(228, "<label style=\"font-size:12px\">Correo:</label>\r\n                            ");
            builder.OpenElement(229, "input");
            builder.AddAttribute(230, "type", "text");
            builder.AddAttribute(231, "onkeypress", "return (event.charCode != 39 && event.charCode != 34 && event.charCode != 44)");
            builder.AddAttribute(232, "class", "form-control");
            builder.AddAttribute(233, "maxlength", "40");
            builder.AddAttribute(234, "value", BindConverter.FormatValue(infractoresobj.correo));
            builder.AddAttribute(235, "onchange", EventCallback.Factory.CreateBinder(this, value => infractoresobj.correo = value, infractoresobj.correo));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(236, "\r\n                        ");
            builder.OpenElement(237, "div");
            builder.AddAttribute(238, "class", "col");
            builder.AddMarkupContent(239, "<label style=\"font-size:12px\">Téléfono:</label>\r\n                            ");
            builder.OpenElement(240, "input");
            builder.AddAttribute(241, "type", "text");
            builder.AddAttribute(242, "onkeypress", "return (event.charCode != 39 && event.charCode != 34 && event.charCode != 44)");
            builder.AddAttribute(243, "class", "form-control");
            builder.AddAttribute(244, "maxlength", "15");
            builder.AddAttribute(245, "value", BindConverter.FormatValue(infractoresobj.tel));
            builder.AddAttribute(246, "onchange", EventCallback.Factory.CreateBinder(this, value => infractoresobj.tel = value, infractoresobj.tel));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(247, "\r\n                    ");
            builder.OpenElement(248, "div");
            builder.AddAttribute(249, "class", "row");
            builder.OpenElement(250, "div");
            builder.AddAttribute(251, "class", "col");
            builder.AddMarkupContent(252, "<label style=\"font-size:12px\">Dirección:</label>\r\n                            ");
            builder.OpenElement(253, "input");
            builder.AddAttribute(254, "type", "text");
            builder.AddAttribute(255, "onkeypress", "return (event.charCode != 39 && event.charCode != 34 && event.charCode != 44)");
            builder.AddAttribute(256, "class", "form-control");
            builder.AddAttribute(257, "maxlength", "40");
            builder.AddAttribute(258, "value", BindConverter.FormatValue(infractoresobj.direccion));
            builder.AddAttribute(259, "onchange", EventCallback.Factory.CreateBinder(this, value => infractoresobj.direccion = value, infractoresobj.direccion));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(260, "\r\n                        ");
            builder.OpenElement(261, "div");
            builder.AddAttribute(262, "class", "col");
            builder.AddMarkupContent(263, "<label style=\"font-size:12px\">Ciudad:</label>\r\n                            ");
            builder.OpenElement(264, "input");
            builder.AddAttribute(265, "type", "text");
            // The city input has an 8-character cap and no keypress filter.
            builder.AddAttribute(266, "maxlength", "8");
            builder.AddAttribute(267, "class", "form-control");
            builder.AddAttribute(268, "value", BindConverter.FormatValue(infractoresobj.ciudad));
            builder.AddAttribute(269, "onchange", EventCallback.Factory.CreateBinder(this, value => infractoresobj.ciudad = value, infractoresobj.ciudad));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(270, "\r\n            ");
        // Footer with a close button and a single action button whose handler and label depend on
        // esModoEditar.
        builder.OpenElement(271, "div");
        builder.AddAttribute(272, "class", "modal-footer rz-secondary-lightlight border-0");
        builder.OpenElement(273, "div");
        builder.AddAttribute(274, "class", "row");
        builder.OpenElement(275, "div");
        builder.AddAttribute(276, "class", "col-6");
        builder.OpenElement(277, "button");
        builder.AddAttribute(278, "type", "button");
        builder.AddAttribute(279, "Style", "font-size:12px; border-radius:15px;");
        builder.AddAttribute(280, "class", "btn btn-secondary");
        builder.AddAttribute(281, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CerrarModal));
        builder.AddContent(282, "Cerrar");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(283, "\r\n                    ");
        builder.OpenElement(284, "div");
        builder.AddAttribute(285, "class", "col-6");
        builder.OpenElement(286, "button");
        builder.AddAttribute(287, "type", "button");
        builder.AddAttribute(288, "Style", "font-size:12px; border-radius:15px;");
        builder.AddAttribute(289, "class", "btn btn-primary bg-success text-white");
        // Decides at click time: in edit mode it saves infractoresobj through Actualizar,
        // otherwise it adds it through Agregar. The returned Task is awaited by the event callback
        // before the component re-renders.
        builder.AddAttribute(290, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => esModoEditar ? Actualizar(infractoresobj) : Agregar()));
        // The label follows the same flag, so it reads "Actualizar" after a row's Editar and
        // "Agregar" after the header button.
        if (esModoEditar)
        {
            builder.AddMarkupContent(291, "<span>Actualizar</span>");
        }
        else
        {
            builder.AddMarkupContent(292, "<span>Agregar</span>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Runs once on first load: resolves the current user, evaluates "UpdatePolicy", then fetches
    /// the initial rows.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        var user = authState.User;
        // Evaluates the named policy with no resource object, so the decision depends only on the
        // user's claims.
        var result = await AuthorizationService.AuthorizeAsync(user, null, "UpdatePolicy");

        // A successful result shows the add button. Edits are checked again inside Actualizar.
        if (result.Succeeded)
        {

            userHasAccess = true;
        }
        else
        {
            userHasAccess = false;
        }




        // Toggles isLoading around a yield before the data request, so the flag is false again
        // before GetAll starts.
        await ShowLoading();

        // Fetches the full list from the service, which is then trimmed below.
        var InfractorList = await InfractoresService.GetAll();

        // On a null or empty result, infractores and data are left as they were (null on first
        // load), and the grid gets null Data.
        if (InfractorList != null && InfractorList.Any())
        {
            // Keeps only the first eight records the service returned. Others are reachable only
            // through the document search.
            infractores = InfractorList.Take(8).ToList();
            data = infractores.AsQueryable();
        }
    }

    /// <summary>
    /// Bound to the grid's IsLoading attribute.
    /// </summary>
    bool isLoading;
    /// <summary>
    /// Result of the "UpdatePolicy" check made in OnInitializedAsync. It only controls whether the
    /// add button renders.
    /// </summary>
    bool userHasAccess;
    /// <summary>
    /// Sets isLoading, gives control back at the yield point, then clears it. The flag is true only
    /// across that yield.
    /// </summary>
    async Task ShowLoading()
    {
        isLoading = true;
        await Task.Yield();
        isLoading = false;
    }

    /// <summary>
    /// Replaces the grid's rows with the service's matches for buscarnit. The event callback
    /// re-renders the page once it finishes.
    /// </summary>
    private async Task findbycedula()
    {
        List<Infractores> conlist = await InfractoresService.GetInfractoresByCedula(buscarnit);

        // Matches replace the list as returned, not limited to eight rows.
        if (conlist != null && conlist.Count > 0)
        {
            infractores = conlist;
        }
        else
        {
            // A null or empty result becomes an empty list, so the grid shows no rows rather than
            // the previous ones.
            infractores = new List<Infractores>();
        }
    }

    /// <summary>
    /// Sends the form object to the service as a new record. There is no permission check here, and
    /// the add button is shown only when userHasAccess is true.
    /// </summary>
    private async Task Agregar()
    {




        // The result of Add is not inspected, so the modal closes whatever the service returns.
        var res = await InfractoresService.Add(infractoresobj);


        // Hides the modal. The grid list is not reloaded here, so the new record appears only
        // after a search or a new page load.
        mostrarModal = false;
    }

    /// <summary>
    /// True after a row's Editar or MostrarModal(true). It picks Actualizar over Agregar in the
    /// footer.
    /// </summary>
    private bool esModoEditar = false;


    /// <summary>
    /// Points the form at the clicked row's object, switches to edit mode and shows the modal. The
    /// event callback then re-renders the page.
    /// </summary>
    private void EditarInfractor(Infractores infractor)
    {
        infractoresobj = infractor;
        esModoEditar = true;
        mostrarModal = true;


    }

    /// <summary>
    /// Saves an edited record after checking "UpdatePolicy" again for the current user. Database
    /// errors and other exceptions are logged and shown in an alert, and the modal stays open in
    /// those cases.
    /// </summary>
    private async Task Actualizar(Infractores infractor)
    {
        var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        var user = authState.User;
        // Same policy and null resource as in OnInitializedAsync, evaluated at save time.
        var result = await AuthorizationService.AuthorizeAsync(user, null, "UpdatePolicy");

        if (result.Succeeded)
        {
            try
            {

                var res = await InfractoresService.EditInfractores(infractor);
                // A positive result counts as success. Zero or a negative value only writes a
                // console message and leaves the modal open.
                if (res > 0)
                {

                    // Renders once with the modal still open, then clears the flag. The re-render
                    // that follows the click callback then hides the modal.
                    mostrarModal = true;
                    StateHasChanged();
                    mostrarModal = false;

                }
                else
                {

                    Console.WriteLine("Error al actualizar el infractor.");
                }
            }
            catch (PostgresException ex)
            {

                // A PostgreSQL error is logged with its message, detail, hint and position before
                // the alert.
                Console.WriteLine("Postgres Error: " + ex.MessageText);
                Console.WriteLine("Detail: " + ex.Detail);
                Console.WriteLine("Hint: " + ex.Hint);
                Console.WriteLine($"Position: {ex.Position}");
                // Shows the server's error text to the user in a rounded Radzen alert.
                await dialogService.Alert("Error al actualizar el infractor: " + ex.MessageText, "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });

            }
            catch (Exception ex)
            {

                // Any other exception is logged and shown the same way, using its Message.
                Console.WriteLine("Error: " + ex.Message);
                await dialogService.Alert("Error al actualizar el infractor: " + ex.Message, "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
            }
        }
        else
        {
            // Shown when the policy check fails at save time. No service call is made in that
            // case.
            await dialogService.Alert("No tienes permisos para editar infractores", "Permisos Insuficientes");
        }










    }

    /// <summary>
    /// Opens the modal and sets the mode. In add mode, or whenever there is no object, the form
    /// gets a new empty Infractores, so values from the last edit are not carried over.
    /// </summary>
    public void MostrarModal(bool modoEditar)
    {
        mostrarModal = true;
        esModoEditar = modoEditar;
        // For example, MostrarModal(true) with an existing infractoresobj keeps it, but
        // MostrarModal(false) always swaps in a new object.
        if (!esModoEditar || infractoresobj == null)
        {

            infractoresobj = new Infractores();

        }
    }

    /// <summary>
    /// Only hides the modal. infractoresobj and esModoEditar keep their values until the next
    /// Editar or MostrarModal call.
    /// </summary>
    private void CerrarModal()
    {
        mostrarModal = false;
    }

}
