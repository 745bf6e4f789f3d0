/*
 * Dashboard page at /Principal that fills its statistics from the injected statistics service when
 * it first loads. On start it awaits sin_ss, Carga_datos and Carga_coactivo one after another.
 * Each step catches and logs its own error, so later steps still run, and any field that failed
 * keeps its default (an empty list or zero).
 */
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Forms;
using Radzen;
using Radzen.Blazor;
using Procesos_app.Shared.Services;
using Procesos_app.Shared.Services.SEstadisticas;
using Procesos_app.Shared.Models;
using Microsoft.AspNetCore.Components;

namespace Procesos_app.Pages;
[Route("/Principal")]
public partial class Index
{
	[Inject]
	IestadisticaService? estadisticaServices { get; set; }

	public List<Estadistica_Gen> Itemlist { get; set; } = new List<Estadistica_Gen>();

	public List<Estadistica_coactivo> Coactlist { get; set; } = new List<Estadistica_coactivo>();

	/// <summary>
	/// Both sin_ss and Prox_cad overwrite this object, so it holds whichever result was fetched
	/// last.
	/// </summary>
	public Rcon rconobj = new Rcon();
	/// <summary>
	/// Shown in the counter card. It is assigned by sin_ss on load.
	/// </summary>
	public int num_ss;

	public int num_cad;

	protected override async Task OnInitializedAsync()
	{
		await sin_ss();
		await Carga_datos();
		await Carga_coactivo();
	}


	/// <summary>
	/// The cast only works when the boxed value is a double; a boxed int, for example, throws
	/// InvalidCastException.
	/// </summary>
	private string FormatAsNumber(object value)
	{
		return ((double)value).ToString();
	}


	private async Task sin_ss()
	{
		try
		{
			rconobj = await estadisticaServices.Sin_sancionar();
			num_ss = rconobj.num;
		}
		catch (Exception ex) { Console.WriteLine("Error en sin_ss: " + ex.Message); }
	}
	private async Task Prox_cad()
	{
		rconobj = await estadisticaServices.Por_caducar();
		num_cad = rconobj.num;
	}
	void OnSeriesClick(Radzen.SeriesClickEventArgs args)
	{
	}

	private async Task Carga_datos()
	{
		try
		{
			Itemlist = await estadisticaServices.GetList();

		}
		catch (Exception ex)
		{
			Console.WriteLine("Error en getresoluciones: " + ex.Message);
		}


	}
	private async Task Carga_coactivo()
	{
		try
		{
			Coactlist = await estadisticaServices.Coactivo_vig();

		}
		catch (Exception ex) { Console.WriteLine("Error en getresoluciones: " + ex.Message); }

	}

	private string[] GetColors(int count)
	{
		string[] toret = new string[count];
		// Each color is random, so repeated calls give different palettes.
		Random r = new();
		for (var i = 0; i < count; i++)
		{
			// Next(0x1000000) returns 0 to 16777215, which X6 pads to six hex digits; for example
			// 255 becomes "#0000FF".
			toret[i] = $"#{r.Next(0x1000000):X6}";
		}
		return toret;
	}
}
