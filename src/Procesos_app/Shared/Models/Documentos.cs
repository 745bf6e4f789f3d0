/*
 * Plain data shape: integer id, comparendo, nombre, fecha, archivo text and an integer num.
 */
namespace Procesos_app.Shared.Models;

public class Documentos
{
    public int id { get; set; }
    public string? comparendo { get; set; }
    public string? nombre { get; set; }
    public DateTime fecha { get; set; }
    public string? archivo { get; set; }
    public int num { get; set; }
}
