/*
 * Plain record for one comparendo: its code, date, infraccion text, integer Estado, Nombre and
 * float valor.
 */
namespace Procesos_app.Shared.Models;

public class ComparendoInfo
{
    public string? Comparendo { get; set; }
    public DateTime Fecha { get; set; }
    public string? Infraccion { get; set; }
    public int Estado { get; set; }
    public string? Nombre { get; set; }
    public float valor { get; set; }
}
