/*
 * Lookup row for a process state; GetCoactivo joins it on id and copies nombre into
 * Procesos.nestado.
 */
using System.ComponentModel.DataAnnotations;
namespace Procesos_app.Shared.Services.SParametros
{
    public class Estados_proc
    {
        [Required]
        [Key]
        public int id {get; set;}
        /// <summary>
        /// Data-annotation validators reject a missing nombre or one longer than 20 characters.
        /// </summary>
        [StringLength(20)]
        [Required]
        public string nombre {get; set;}
        [Required]
        public float porc {get; set;}
    }
}
