namespace Procesos_app.Shared.Models;

/// <summary>
/// Fecha is held as a string, not a DateTime.
/// </summary>
public class ComparendoInfo
{
    public string? Comparendo { get; set; }
    public string? Fecha { get; set; }
    public string? Infraccion { get; set; }
    public int Estado { get; set; }
    public string? Nombre { get; set; }
    public float valor { get; set; }
}
