/*
 * Staged payment row. Addrec inserts every property but id, so each property name here must be a
 * recaudo_externo column. Procesa_Rec only reads comparendo.
 */
namespace Procesos_app.Shared.Models;

/// <summary>
/// Imported payment record.
/// </summary>
public class Recaudo_Externo
{
    /// <summary>
    /// Left out of the INSERT so the table assigns it.
    /// </summary>
    public int id { get; set; }
    public string? comparendo { get; set; }
    public string? infractor { get; set; }
    public DateTime fecha { get; set; }
    public string? fecha_real { get; set; }
    public string? hora { get; set; }
    public double efectivo { get; set; }
    public double cheque { get; set; }
    public double vlr_adicional { get; set; }
    public int tipo_rec { get; set; }
    public string? otro { get; set; }
    public string? cod_canal { get; set; }
    public string? divipo { get; set; }
    public double recaudo { get; set; }
    public string? descrip { get; set; }
    public string? num_con { get; set; }
}
