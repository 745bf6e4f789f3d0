/*
 * Offender record; Procesa_Comp upserts it keyed on tipo_ident and cedula, and InfractoresService
 * edits it by id.
 */
namespace Procesos_app.Models
{
    public class Infractores
    {
        public int id { get; set; }
        public int tipo_ident { get; set; }
        public string cedula { get; set; }
        public string nombre { get; set; }
        public string apellidos { get; set; }
        public string direccion { get; set; }
        public string tel { get; set; }
        public string correo { get; set; }
        public string ciudad { get; set; }
    }
}
