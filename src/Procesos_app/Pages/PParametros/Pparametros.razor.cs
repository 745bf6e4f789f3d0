/*
 * Renders a settings page that loads the parameters record with key 1 and the list of process
 * states, shows them in tabs, and saves them back through IParametroService. The render tree is
 * built by hand. BuildRenderTree wraps ConstruirFormulario in an EditForm bound to param_obj and
 * then appends the modal from ConstruirModal, while small helpers emit tabs, inputs, checkboxes
 * and grid columns, each in its own region. The tab flags set by displayTabs decide which panel
 * ConstruirFormulario emits, and mostrarModal1 decides whether the modal is shown. Clicking Editar
 * in the grid points estadoobj at that row and opens the modal, Actualizar sends the row to the
 * service, and the footer button runs Editparm to validate and save param_obj.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Procesos_app.Models;
using Procesos_app.Shared.Services.SParametros;
using Radzen;
using Radzen.Blazor;

namespace Procesos_app.Pages.PParametros
{


    /// <summary>
    /// Because the markup is written in BuildRenderTree rather than in a template, every element
    /// and attribute in this class needs a sequence number. The helper methods open a region so
    /// their own numbering restarts at 0.
    /// </summary>
    [Route("/Parametrospage")]
    public class Pparametros : ComponentBase
    {

        [Inject]
        private IParametroService ParametroService { get; set; }

        [Inject]
        private DialogService DialogService { get; set; }

        /// <summary>
        /// Data source for the state grid. It stays null until OnInitializedAsync loads it, and its
        /// elements are the same objects the modal edits through estadoobj.
        /// </summary>
        private List<Estados_proc> estados_list { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        private bool mostrarModal = false;


        /// <summary>
        /// Drives the modal's inline display style in ConstruirModal: true gives display:block and
        /// false gives display:none. Editar and MostrarModal1 set it, and CerrarModal1 and a
        /// successful Actualizar clear it.
        /// </summary>
        private bool mostrarModal1 = false;

        /// <summary>
        /// Tab flags read by ConstruirFormulario, which emits a panel only while its flag is true.
        /// displayTabs sets exactly one of them, and the page starts on the Liquidación panel.
        /// </summary>
        private bool tab1 = true;
        private bool tab2 = false;
        private bool tab3 = false;
        private bool tab4 = false;
        private bool tab5 = false;

        /// <summary>
        /// Passed to the grid's IsLoading attribute on each render.
        /// </summary>
        public bool isLoading = false;

    
        /// <summary>
        /// Object bound by the modal's inputs. It starts as an empty instance so the hidden modal
        /// can render before any row is chosen, and Editar replaces it with a grid row.
        /// </summary>
        private Estados_proc estadoobj = new Estados_proc();

        /// <summary>
        /// Bound to the EditForm and to every input of the Liquidación and Proceso contravencional
        /// panels. OnInitializedAsync replaces this empty instance with the record loaded by key 1,
        /// and Editparm saves under the same key.
        /// </summary>
        public Parametros param_obj { get; set; } = new Parametros();


        /// <summary>
        /// Set by Editar and MostrarModal1. MostrarModal1 reads it to decide whether to replace
        /// estadoobj with a new object.
        /// </summary>
        private bool esModoEditar = false; // Para identificar si estamos editando

        /// <summary>
        /// Written by IsValid and by the catch block in Editparm. The markup built here does not
        /// display it, so users only see the alert texts.
        /// </summary>
        public string errorMessage { get; set; }




        private IQueryable<Estados_proc> data;

        /// <summary>
        /// Emits the page card with the form inside an EditForm, then the modal as a sibling of the
        /// outer container so it sits outside the form. Sequence numbers 0 to 11 here and 355
        /// onward in ConstruirModal share this builder, so they stay distinct and rising, which
        /// lets the diff match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-md-12");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card card-primary");
            builder.AddMarkupContent(8, "<div class=\"card-header p-0\" style=\"background-color:#112366; height: 31px \"><h5 class=\"card-title ms-3\" style=\"color:white\">Parámetros Del Sistema</h5></div>");

            builder.OpenComponent<EditForm>(9);
            builder.AddAttribute(10, "Model", param_obj);
            // The EditContext argument is ignored. ConstruirFormulario writes into the fragment's
            // own builder, so its numbers from 12 up are separate from those of the outer tree.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => formulario => ConstruirFormulario(formulario)));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Called after all four containers are closed, so the modal is emitted on every render
            // whichever tab is active.
            ConstruirModal(builder);
        }

        /// <summary>
        /// Emits the tab strip, then only the panel whose flag is set, then the save footer, which
        /// appears under every tab. Each field is a two-way binding: the current value is formatted
        /// into the input, and the onchange binder writes the parsed value back into param_obj.
        /// </summary>
        private void ConstruirFormulario(RenderTreeBuilder builder)
        {
            builder.OpenElement(12, "ul");
            builder.AddAttribute(13, "class", "nav nav-tabs");
            builder.AddAttribute(14, "id", "custom-content-below-tab");
            builder.AddAttribute(15, "role", "tablist");
            // The sequence arguments 16, 30 and 44 only need to be distinct and rising, because
            // each helper call takes up a single region frame at this level.
            AgregarPestana(builder, 16, tab1, 1, "Liquidación");
            AgregarPestana(builder, 30, tab3, 3, "Valor Adicional");
            AgregarPestana(builder, 44, tab5, 5, "Proceso contravencional");
            builder.CloseElement();

            // Because this panel is emitted only while tab1 is true, switching tabs removes these
            // inputs from the tree rather than hiding them. Their values remain in param_obj.
            if (tab1)
            {
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "tab-content");
                builder.AddAttribute(59, "id", "custom-content-below-tabContent");
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "tab-pane fade show active");
                builder.AddAttribute(62, "id", "contenidoLiquidacion");
                builder.AddAttribute(63, "role", "tabpanel");
                builder.AddAttribute(64, "aria-labelledby", "pestañaLiquidacion");
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "card-body");
                builder.AddMarkupContent(67, "<hr color=\"lightgray\" style=\"background-color:ghostwhite\" size=\"3\">");

                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "row");
                // String fields pass the value unformatted and bind back with a string binder, so
                // whatever is typed is stored as is, including an empty string. maxlength limits
                // typing in the browser, for example to 80 characters for Secretaria.
                AgregarCampo(builder, 70, "col-sm-5", "Secretaria", "text", "80", "form-control col-md-7 col-auto", "font-weight: bold;",
                    BindConverter.FormatValue(param_obj.nombre),
                    EventCallback.Factory.CreateBinder(this, (string valor) => param_obj.nombre = valor, param_obj.nombre));
                AgregarCampo(builder, 83, "col-sm-5", "Ciudad", "text", "40", "form-control", null,
                    BindConverter.FormatValue(param_obj.ciudad),
                    EventCallback.Factory.CreateBinder(this, (string valor) => param_obj.ciudad = valor, param_obj.ciudad));
                builder.CloseElement();

                builder.OpenElement(95, "div");
                builder.AddAttribute(96, "class", "row");
                AgregarCampo(builder, 97, "col-sm-4", "Dirección", "text", "60", "form-control col-auto", null,
                    BindConverter.FormatValue(param_obj.dir),
                    EventCallback.Factory.CreateBinder(this, (string valor) => param_obj.dir = valor, param_obj.dir));
                AgregarCampo(builder, 109, "col-sm-4", "Nit", "text", "15", "form-control col-auto", null,
                    BindConverter.FormatValue(param_obj.nit),
                    EventCallback.Factory.CreateBinder(this, (string valor) => param_obj.nit = valor, param_obj.nit));
                AgregarCampo(builder, 121, "col-sm-4", "Correo", "text", "60", "form-control", null,
                    BindConverter.FormatValue(param_obj.correo),
                    EventCallback.Factory.CreateBinder(this, (string valor) => param_obj.correo = valor, param_obj.correo));
                builder.CloseElement();

                builder.OpenElement(133, "div");
                builder.AddAttribute(134, "class", "row");
                AgregarCampo(builder, 135, "col-sm-4", "Teléfono", "text", "15", "form-control", null,
                    BindConverter.FormatValue(param_obj.tel),
                    EventCallback.Factory.CreateBinder(this, (string valor) => param_obj.tel = valor, param_obj.tel));
                AgregarCampo(builder, 147, "col-sm-4", "Código Divipo", "text", "8", "form-control", "font-weight: bold;",
                    BindConverter.FormatValue(param_obj.divipo),
                    EventCallback.Factory.CreateBinder(this, (string valor) => param_obj.divipo = valor, param_obj.divipo));
                // The number input is formatted and parsed with the invariant culture, so a value
                // such as 1500.5 always uses a dot, which matches what browsers send from a number
                // input.
                AgregarCampo(builder, 160, "col-sm-4", "Valor Recibo", "number", null, "form-control", null,
                    BindConverter.FormatValue(param_obj.vlr_recibo, CultureInfo.InvariantCulture),
                    EventCallback.Factory.CreateBinder(this, (double valor) => param_obj.vlr_recibo = valor, param_obj.vlr_recibo, CultureInfo.InvariantCulture));
                builder.CloseElement();

                builder.OpenElement(171, "div");
                builder.AddAttribute(172, "class", "row");
                // Date inputs exchange values as yyyy-MM-dd, the format browsers use for a date
                // input's value, so the same pattern goes to both the formatter and the binder.
                AgregarCampo(builder, 173, "col-sm-4", "Terminación Ley De Descuento", "date", null, "form-control", null,
                    BindConverter.FormatValue(param_obj.fin_nueva_ley, "yyyy-MM-dd", CultureInfo.InvariantCulture),
                    EventCallback.Factory.CreateBinder(this, (DateTime valor) => param_obj.fin_nueva_ley = valor, param_obj.fin_nueva_ley, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                AgregarCampo(builder, 184, "col-sm-4", "Fecha Inicio Cobro Interés", "date", null, "form-control", null,
                    BindConverter.FormatValue(param_obj.fec_ini_interes, "yyyy-MM-dd", CultureInfo.InvariantCulture),
                    EventCallback.Factory.CreateBinder(this, (DateTime valor) => param_obj.fec_ini_interes = valor, param_obj.fec_ini_interes, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                AgregarCampo(builder, 195, "col-sm-4", "Dscto ley 1450 Comp antes del", "date", null, "form-control", null,
                    BindConverter.FormatValue(param_obj.fecha_Nueva_ley, "yyyy-MM-dd", CultureInfo.InvariantCulture),
                    EventCallback.Factory.CreateBinder(this, (DateTime valor) => param_obj.fecha_Nueva_ley = valor, param_obj.fecha_Nueva_ley, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Valor Adicional panel, with a checkbox for cobra_adicional and a grid of process
            // states whose Editar buttons open the modal.
            if (tab3)
            {
                builder.OpenElement(205, "div");
                builder.AddAttribute(206, "class", "tab-pane");
                builder.AddAttribute(207, "id", "custom-content-below-messages");
                builder.AddAttribute(208, "role", "tabpanel");
                builder.AddAttribute(209, "aria-labelledby", "pestañaResoluciones");
                builder.OpenElement(210, "div");
                builder.AddAttribute(211, "class", "card-body");
                builder.AddMarkupContent(212, "<hr color=\"lightgray\" style=\"background-color:ghostwhite\" size=\"3\">");

                builder.OpenElement(213, "div");
                builder.AddAttribute(214, "class", "row");
                AgregarCasilla(builder, 215, "Cobra Valor Adicional", param_obj.cobra_adicional, valor => param_obj.cobra_adicional = valor);
                builder.CloseElement();

                builder.AddMarkupContent(226, "<br>");

                builder.OpenElement(227, "div");
                builder.AddAttribute(228, "class", "card-body  mt-1");
                builder.OpenComponent<RadzenDataGrid<Estados_proc>>(229);
                builder.AddAttribute(230, "AllowFiltering", true);
                builder.AddAttribute(231, "AllowColumnResize", true);
                builder.AddAttribute(232, "AllowAlternatingRows", false);
                builder.AddAttribute(233, "FilterMode", FilterMode.SimpleWithMenu);
                builder.AddAttribute(234, "AllowGrouping", false);
                builder.AddAttribute(235, "AllowSorting", true);
                builder.AddAttribute(236, "PageSize", 11);
                builder.AddAttribute(237, "AllowPaging", true);
                builder.AddAttribute(238, "PagerHorizontalAlign", HorizontalAlign.Left);
                // The grid gets whatever list reference estados_list holds at this render. The
                // list is assigned once, during initialization.
                builder.AddAttribute(239, "Data", estados_list);
                builder.AddAttribute(240, "ColumnWidth", "350px");
                builder.AddAttribute(241, "LogicalFilterOperator", LogicalFilterOperator.Or);
                builder.AddAttribute(242, "ShowPagingSummary", true);
                builder.AddAttribute(243, "IsLoading", isLoading);
                // Column fragment with three property columns from AgregarColumna and one template
                // column that holds each row's Editar button.
                builder.AddAttribute(244, "Columns", (RenderFragment)(columnas =>
                {
                    AgregarColumna(columnas, 245, "id", "Id", "70px");
                    AgregarColumna(columnas, 252, "nombre", "Estado Del Proceso", "160px");
                    AgregarColumna(columnas, 259, "porc", "Porcentaje", "80px");

                    columnas.OpenComponent<RadzenDataGridColumn<Estados_proc>>(266);
                    columnas.AddAttribute(267, "Width", "80px");
                    columnas.AddAttribute(268, "FilterValue", false);
                    columnas.AddAttribute(269, "Filterable", false);
                    columnas.AddAttribute(270, "HeaderCssClass", "rz-background-color-secondary-lighter");
                    // The template runs once per row, so each button's lambda captures that row's
                    // own Estados_proc instance and passes it to Editar.
                    columnas.AddAttribute(271, "Template", (RenderFragment<Estados_proc>)(estado => boton =>
                    {
                        boton.OpenElement(272, "button");
                        boton.AddAttribute(273, "type", "button");
                        boton.AddAttribute(274, "class", "btn btn-primary");
                        boton.AddAttribute(275, "Style", "font-size:12px;border-radius:15px;");
                        boton.AddAttribute(276, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Editar(estado)));
                        boton.AddContent(277, "Editar");
                        boton.CloseElement();
                    }));
                    columnas.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // Proceso contravencional panel, with three day counts and the coactivo_man checkbox.
            if (tab5)
            {
                builder.OpenElement(278, "div");
                builder.AddAttribute(279, "class", "tab-pane");
                builder.AddAttribute(280, "id", "contenidoCobroCoactivo");
                builder.AddAttribute(281, "role", "tabpanel");
                builder.AddAttribute(282, "aria-labelledby", "pestañaCobroCoactivo");
                builder.OpenElement(283, "div");
                builder.AddAttribute(284, "class", "card-body");
                builder.AddMarkupContent(285, "<hr color=\"lightgray\" style=\"background-color:ghostwhite\" size=\"3\">\r\n<hr>");

                builder.OpenElement(286, "div");
                builder.AddAttribute(287, "class", "row");
                // These day counts use int binders on text inputs, so the typed text is parsed to
                // int with the current culture before it reaches param_obj.
                AgregarCampo(builder, 288, "col-sm-4", "No Dias Pasar a Persuasivo", "text", null, "form-control col-md-3", null,
                    BindConverter.FormatValue(param_obj.dias_persuasivo),
                    EventCallback.Factory.CreateBinder(this, (int valor) => param_obj.dias_persuasivo = valor, param_obj.dias_persuasivo));
                AgregarCampo(builder, 299, "col-sm-4", "No Dias Pasar a Coactivo", "text", null, "form-control", null,
                    BindConverter.FormatValue(param_obj.dias_coactivo),
                    EventCallback.Factory.CreateBinder(this, (int valor) => param_obj.dias_coactivo = valor, param_obj.dias_coactivo));
                AgregarCampo(builder, 310, "col-sm-4", "No Dias Calculo Fecha Mandamiento", "text", null, "form-control", null,
                    BindConverter.FormatValue(param_obj.dias_mdto),
                    EventCallback.Factory.CreateBinder(this, (int valor) => param_obj.dias_mdto = valor, param_obj.dias_mdto));
                builder.CloseElement();

                builder.OpenElement(321, "div");
                builder.AddAttribute(322, "class", "row pt-2");
                AgregarCasilla(builder, 323, "Resolución Manual", param_obj.coactivo_man, valor => param_obj.coactivo_man = valor);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // Footer shared by all tabs, holding the save button and a hidden input that carries
            // param_obj.id with a two-way binding.
            builder.OpenElement(334, "div");
            builder.AddAttribute(335, "class", "card-footer");
            builder.OpenElement(336, "div");
            builder.AddAttribute(337, "class", "row bg-transparent");
            builder.OpenElement(338, "div");
            builder.AddAttribute(339, "class", "col-sm-1");
            builder.OpenElement(340, "button");
            builder.AddAttribute(341, "type", "button");
            builder.AddAttribute(342, "Style", "font-size:12px; border-radius:15px;");
            // Every panel binds to the same param_obj, so Editparm saves the fields of all tabs at
            // once, whichever panel is visible.
            builder.AddAttribute(343, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Editparm));
            builder.AddAttribute(344, "class", "btn btn-dark");
            builder.AddContent(345, "Guardaar");
            builder.CloseElement();
            builder.OpenElement(347, "input");
            builder.AddAttribute(348, "type", "hidden");
            builder.AddAttribute(349, "id", "lId");
            // param_obj.id round-trips through this hidden input, but Editparm sends key 1
            // whatever its value is.
            builder.AddAttribute(350, "value", BindConverter.FormatValue(param_obj.id));
            builder.AddAttribute(351, "onchange", EventCallback.Factory.CreateBinder(this, (int valor) => param_obj.id = valor, param_obj.id));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            // Plain link to /Principal. It leaves the page without calling Editparm, so changes
            // not yet saved in param_obj are lost with the component.
            builder.AddMarkupContent(353, "<div class=\"col-sm-3 ms-2\"><a href=\"/Principal\" Style=\"font-size:12px; border-radius:15px;\" class=\"btn btn-primary pull-right\">Cerrar</a></div>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the modal that edits one process state. It stays in the tree at all times and is
        /// shown or hidden only through the inline display style driven by mostrarModal1, so
        /// opening it needs no script call.
        /// </summary>
        private void ConstruirModal(RenderTreeBuilder builder)
        {
            builder.OpenElement(355, "div");
            builder.AddAttribute(356, "class", "modal rz-secondary-lightlight");
            builder.AddAttribute(357, "id", "detalleModal");
            builder.AddAttribute(358, "tabindex", "-1");
            // For example, after Editar sets mostrarModal1 to true, the next render writes
            // display: block;, and CerrarModal1 turns it back to display: none;.
            builder.AddAttribute(359, "style", "display: " + (mostrarModal1 ? "block" : "none") + ";");
            builder.OpenElement(360, "div");
            builder.AddAttribute(361, "class", "modal-dialog modal-lg");
            builder.AddAttribute(362, "style", "border-radius: 30px; box-shadow: 0px 8px 16px rgba(12, 12, 12, 0.8);");
            builder.OpenElement(363, "div");
            builder.AddAttribute(364, "class", "modal-content");
            builder.AddAttribute(365, "style", "border-radius:30px;");

            builder.OpenElement(366, "div");
            builder.AddAttribute(367, "class", "modal-header text-white ");
            builder.AddAttribute(368, "style", "background-color: #112366; border-radius: 30px 30px 0 0; overflow: hidden; height:40px;");
            builder.AddMarkupContent(369, "<h5 class=\"modal-title\">Configuracion Valores Adicionales</h5>");
            builder.OpenElement(370, "button");
            builder.AddAttribute(371, "type", "button");
            builder.AddAttribute(372, "class", "close");
            // Both the × button and the footer Cerrar button call CerrarModal1. Closing undoes
            // nothing, so edits already typed into estadoobj stay on the grid row.
            builder.AddAttribute(373, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CerrarModal1));
            builder.AddMarkupContent(374, "<span>&times;</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(376, "div");
            builder.AddAttribute(377, "class", "modal-body bg-light bg-gradient");
            // Guards the body because estadoobj is bound directly. The header and footer render
            // even when no state is selected.
            if (estadoobj != null)
            {
                builder.OpenElement(378, "div");
                builder.AddAttribute(379, "class", "row");
                builder.OpenElement(380, "div");
                builder.AddAttribute(381, "class", "col-md-4");
                builder.OpenElement(382, "div");
                builder.AddAttribute(383, "class", "d-flex align-items-center justify-content-center");
                builder.OpenElement(384, "div");
                builder.AddMarkupContent(385, "<label style=\"font-size:12px\">Id</label>");
                builder.OpenElement(386, "input");
                builder.AddAttribute(387, "type", "text");
                builder.AddAttribute(388, "class", "form-control w-50");
                // A bare attribute with no value renders as readonly, so the Id can be seen but
                // not typed over. The binder below keeps the usual bind shape.
                builder.AddAttribute(389, "readonly");
                builder.AddAttribute(390, "value", BindConverter.FormatValue(estadoobj.id));
                builder.AddAttribute(391, "onchange", EventCallback.Factory.CreateBinder(this, (int valor) => estadoobj.id = valor, estadoobj.id));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(393, "div");
                builder.AddAttribute(394, "class", "col-md-8");
                builder.OpenElement(395, "div");
                builder.AddMarkupContent(396, "<label style=\"font-size:12px\">Detalle Proceso</label>");
                builder.OpenElement(397, "input");
                builder.AddAttribute(398, "type", "text");
                builder.AddAttribute(399, "class", "form-control");
                builder.AddAttribute(400, "style", "font-weight: bold;");
                builder.AddAttribute(401, "value", BindConverter.FormatValue(estadoobj.nombre));
                // Typing here writes straight into the row object shared with the grid, so the
                // grid shows the new name on its next render, before Actualizar is pressed.
                builder.AddAttribute(402, "onchange", EventCallback.Factory.CreateBinder(this, (string valor) => estadoobj.nombre = valor, estadoobj.nombre));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(404, "div");
                builder.AddAttribute(405, "class", "row");
                builder.OpenElement(406, "div");
                builder.AddAttribute(407, "class", "col");
                builder.AddMarkupContent(408, "<label style=\"font-size:12px\">Porcentaje Vlr Adicional</label>");
                builder.OpenElement(409, "input");
                builder.AddAttribute(410, "type", "text");
                builder.AddAttribute(411, "class", "form-control");
                builder.AddAttribute(412, "maxlength", "20");
                builder.AddAttribute(413, "value", BindConverter.FormatValue(estadoobj.porc));
                // No culture is passed, so porc is formatted and parsed with the current culture,
                // unlike vlr_recibo. Under a culture whose decimal separator is a comma, 12,5
                // becomes 12.5.
                builder.AddAttribute(414, "onchange", EventCallback.Factory.CreateBinder(this, (float valor) => estadoobj.porc = valor, estadoobj.porc));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(416, "div");
            builder.AddAttribute(417, "class", "modal-footer");
            builder.OpenElement(418, "div");
            builder.AddAttribute(419, "class", "row");
            builder.OpenElement(420, "div");
            builder.AddAttribute(421, "class", "col-6");
            builder.OpenElement(422, "button");
            builder.AddAttribute(423, "type", "button");
            builder.AddAttribute(424, "Style", "font-size:12px; border-radius:15px;");
            builder.AddAttribute(425, "class", "btn btn-secondary");
            builder.AddAttribute(426, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CerrarModal1));
            builder.AddContent(427, "Cerrar");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(429, "div");
            builder.AddAttribute(430, "class", "col-6");
            builder.OpenElement(431, "button");
            builder.AddAttribute(432, "type", "button");
            builder.AddAttribute(433, "Style", "font-size:12px; border-radius:15px;");
            builder.AddAttribute(434, "class", "btn btn-primary bg-success text-white");
            // Sends the current estadoobj, which is the same instance as the grid row chosen in
            // Editar.
            builder.AddAttribute(435, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Actualizar(estadoobj)));
            builder.AddMarkupContent(436, "<span>Actualizar</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one tab button inside its own region, so the caller reserves only one sequence
        /// number per tab. activa adds the active class, and a click calls displayTabs with
        /// pestana; the re-render that follows the click then emits the matching panel. The id,
        /// href and aria attributes are the same for every tab, so switching panels depends only on
        /// the click handler.
        /// </summary>
        private void AgregarPestana(RenderTreeBuilder builder, int sequence, bool activa, int pestana, string titulo)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", "nav-link " + (activa ? "active" : ""));
            builder.AddAttribute(5, "id", "pestañaLiquidacion");
            builder.AddAttribute(6, "data-toggle", "pill");
            builder.AddAttribute(7, "href", "#contenidoLiquidacion");
            builder.AddAttribute(8, "role", "tab");
            builder.AddAttribute(9, "aria-controls", "contenidoLiquidacion");
            builder.AddAttribute(10, "aria-selected", "true");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => displayTabs(pestana)));
            builder.AddContent(12, titulo);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a labelled input inside its own region. valor is already formatted text and cambio
        /// is the binder that parses changes back into the model, so the caller chooses the type
        /// and culture. A null maxlength or estilo leaves that attribute out, because Blazor skips
        /// null string attributes on elements. etiqueta is joined into raw markup, so it is parsed
        /// as HTML rather than shown as plain text.
        /// </summary>
        private void AgregarCampo(RenderTreeBuilder builder, int sequence, string columna, string etiqueta, string tipo, string maxlength, string clase, string estilo, string valor, EventCallback<ChangeEventArgs> cambio)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columna);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-group");
            builder.AddMarkupContent(4, "<label style=\"font-size:12px\">" + etiqueta + "</label>");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", tipo);
            builder.AddAttribute(7, "maxlength", maxlength);
            builder.AddAttribute(8, "class", clase);
            builder.AddAttribute(9, "style", estilo);
            builder.AddAttribute(10, "value", valor);
            builder.AddAttribute(11, "onchange", cambio);
            // Marks value as the attribute the onchange handler updates, as @bind does, so the
            // renderer keeps the DOM value in step with the model after each change.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a labelled checkbox in a col-sm-4 column. checked is written as a bool, which
        /// Blazor renders only when true, and the binder passes the new state from the change event
        /// to asignar.
        /// </summary>
        private void AgregarCasilla(RenderTreeBuilder builder, int sequence, string etiqueta, bool valor, Action<bool> asignar)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-sm-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-check");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "class", "form-check-input");
            builder.AddAttribute(6, "type", "checkbox");
            builder.AddAttribute(7, "checked", BindConverter.FormatValue(valor));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, asignar, valor));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddMarkupContent(9, "<label style=\"font-size:12px\" class=\"form-check-label\">" + etiqueta + "</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a non-filterable grid column bound by property name, so propiedad must match a
        /// property of Estados_proc, as id, nombre and porc do here.
        /// </summary>
        private static void AgregarColumna(RenderTreeBuilder builder, int sequence, string propiedad, string titulo, string ancho)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDataGridColumn<Estados_proc>>(0);
            builder.AddAttribute(1, "Property", propiedad);
            builder.AddAttribute(2, "Title", titulo);
            builder.AddAttribute(3, "Width", ancho);
            builder.AddAttribute(4, "Filterable", false);
            builder.AddAttribute(5, "HeaderCssClass", "rz-background-color-secondary-lighter");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Loads the parameters first and then the state list. The first render runs while these
        /// awaits are pending and shows the empty Parametros with no grid data, and the framework
        /// renders again once the method completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
      

            // Every render reads members of param_obj, so the page relies on GetParametroById
            // returning an object; a null would fail on the next render.
            await getparametros();
            estados_list = await ParametroService.Getlist();
            data = estados_list.AsQueryable();
        }


        /// <summary>
        /// Sends the edited row to EditEstados and treats a result above zero as success. On
        /// success the flag is cleared before the method returns, so the re-render after the click
        /// closes the modal. On zero or a negative result the modal stays open and only a console
        /// line is written.
        /// </summary>
        private async Task Actualizar(Estados_proc estado)
        {
            int result = await ParametroService.EditEstados(estado);
            if (result > 0)
            {
                mostrarModal1 = true;
                this.StateHasChanged();
                mostrarModal1 = false;
            }

            else
            {
                Console.WriteLine("Error al actualizar el infractor.");
            }
        }
        /// <summary>
        /// Points estadoobj at the clicked row itself, not a copy, and opens the modal. Any change
        /// typed there alters the grid row at once, and closing without Actualizar does not restore
        /// it.
        /// </summary>
        private void Editar(Estados_proc estado)
        {

            estadoobj = estado;
            esModoEditar = true; // Activa el modo edición
            mostrarModal1=true;


        }

        /// <summary>
        /// Always asks for the record with key 1, the same key Editparm passes when saving.
        /// </summary>
        private async Task getparametros()
        {
            param_obj = await ParametroService.GetParametroById(1);
        }


        private void CerrarModal()
        {
            mostrarModal = false;
        }
        /// <summary>
        /// Only hides the modal; estadoobj still points at the last chosen row.
        /// </summary>
        private void CerrarModal1()
        {
            mostrarModal1 = false;
        }


        /// <summary>
        /// Sets exactly one tab flag for 1, 3, 4 or 5, while 2 and any other number leave every
        /// flag as it was. The tab buttons built in ConstruirFormulario pass only 1, 3 and 5.
        /// </summary>
        public void displayTabs(int TabNumber)
        {
            switch (TabNumber)
            {


                case 1:
                    tab1 = true;
                    tab2 = false;
                    tab3 = false;
                    tab4 = false;
                    tab5 = false;
                    break;


                case 3:
                    tab1 = false;
                    tab2 = false;
                    tab3 = true;
                    tab4 = false;
                    tab5 = false;
                    break;
                case 4:
                    tab1 = false;
                    tab2 = false;
                    tab3 = false;
                    tab4 = true;
                    tab5 = false;
                    break;
                case 5:
                    tab1 = false;
                    tab2 = false;
                    tab3 = false;
                    tab4 = false;
                    tab5 = true;
                    break;
                case 2:
                    break;
            }
        }

        /// <summary>
        /// Validates first, then saves and confirms with an alert. An exception from the service or
        /// the alert is caught, and its message is shown in an alert.
        /// </summary>
        protected async Task Editparm()
        {

            // IsValid may set errorMessage, but this branch's else shows the fixed text Campos
            // Vacios. instead of that message.
            if (IsValid(param_obj))
            {
                try
                {

                    // The service's return value is not inspected, so the success alert follows
                    // any call that returns without throwing.
                    await ParametroService.EditParametros(1, param_obj);
                    await DialogService.Alert("Informacion Atualizada.", "Parametros", new AlertOptions() { OkButtonText = "Ok" });

                }
                catch (Exception ex)
                {
                    errorMessage = "Error al guardar los parametros: " + ex.Message;
                    await DialogService.Alert(errorMessage, "Alerta", new AlertOptions() { OkButtonText = "Ok", Style = "border-radius:30px;" });
                }
            }
            else
            {

                await DialogService.Alert("Campos Vacios.", "Alerta", new AlertOptions() { OkButtonText = "Ok",Style = "border-radius:30px;" });
            }
        }

        /// <summary>
        /// Opens the modal for a new entry or for editing. With modoEditar false, estadoobj is
        /// replaced by a new object even if a row was chosen, so the modal no longer touches the
        /// grid. With true, the last chosen row is kept unless estadoobj is null.
        /// </summary>
        public void MostrarModal1(bool modoEditar)
        {
            mostrarModal1 = true;
            esModoEditar = modoEditar; // Configuración según si es edición o agregar

            // Inicializa estadoobj solo si está vacío o si es una nueva entrada
            if (!esModoEditar || estadoobj == null)
            {
                estadoobj = new Estados_proc();
            }
        }



        /// <summary>
        /// Uses reflection to check only the public properties of Parametros whose name is in
        /// requiredFields and whose type is string, so a listed name with no such property is never
        /// checked. The first null or empty match sets errorMessage and stops. For example, with
        /// nombre empty the result is false and errorMessage reads El campo 'nombre' es
        /// obligatorio.
        /// </summary>
        private bool IsValid(Parametros param_obj)
        {
            // Obtén todas las propiedades de la clase
            var properties = param_obj.GetType().GetProperties();
            var requiredFields = new List<string> { "cedula", "apellidos", "nombre", "direccion" }; // aqui especificas los campos obligatorios
            foreach (var prop in properties)
            {
                // Comprueba si la propiedad es obligatoria y su valor es nulo o vacio
                if (requiredFields.Contains(prop.Name) && prop.PropertyType == typeof(string))
                {
                    var value = (string)prop.GetValue(param_obj);
                    if (string.IsNullOrEmpty(value))
                    {
                        errorMessage = $"El campo '{prop.Name}' es obligatorio.";
                        return false;
                    }
                }
            }
            // Reached when no listed string property is null or empty, including when none of the
            // listed names exists on Parametros.
            return true;
        }
    }
}
