/*
 * Plain data holder pairing a nullable Name with a nullable Ruta string.
 */
namespace Procesos_app.Shared.Models
{
  public class Archivo
    {
    public string? Name { get; set; }

     public string? Ruta { get; set; }  
    }
}
