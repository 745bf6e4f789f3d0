/*
 * Plain data class holding one record's identifiers, person and contact text, a double amount and
 * two dates, with no behavior of its own.
 */
using System.ComponentModel.DataAnnotations;
namespace Procesos_app.Models
{
    public class Persuasivos
    {
        public int id { get; set; }
        public string comparendo {get; set;}
        public string cedula { get; set; }
        public DateTime fecha { get; set; }
        public string nombres { get; set; }
        public string infraccion { get; set; }
        public string dir { get; set; }
        public string tel { get; set; }
        public double valor { get; set; }
        public string ciudad { get; set; }
        public DateTime fecven { get; set; }
        public string dpto { get; set; }
   
    }

}
