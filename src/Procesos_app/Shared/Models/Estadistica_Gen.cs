 

/*
 * Name/value pair that EstadisticaService fills from query rows whose columns are aliased nombre
 * and valor.
 */
namespace Procesos_app.Shared.Models;

public class Estadistica_Gen
{
    public string? nombre {get;set;}
    public int valor {get;set;}
   
}
