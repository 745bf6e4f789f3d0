/*
 * Data class for one row of the procesos table. GetCoactivo fills it through Dapper by matching
 * column names to these properties.
 */
using System.ComponentModel.DataAnnotations;
namespace Procesos_app.Models
{
    public class Procesos 
    {
        [Key]
        public int id {get; set;}
        public string comparendo {get;set;}
        public DateTime fecha_mdto {get;set;}
        public int estado {get;set;}
        /// <summary>
        /// Not a column of procesos; it is filled from the e.nombre alias that GetCoactivo selects
        /// from estados_proc.
        /// </summary>
        public string nestado {get;set;}
        public string resolucion {get;set;}
        public string expediente {get;set;}
        public DateTime fecha_proc {get;set;}

    }

}
