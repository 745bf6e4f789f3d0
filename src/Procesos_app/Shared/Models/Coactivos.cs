namespace Procesos_app.Shared.Models
{
    /// <summary>
    /// A proceso with its fine and offender, as listed on the coactivos page.
    /// </summary>
    public class Coactivos
    {
        public int id { get; set; }
        public string comparendo { get; set; }
        public DateTime fecha_comp { get; set; }
        public string cedula { get; set; }
        public string nombres { get; set; }
        public string infraccion { get; set; }
        public DateTime fecha_mdto { get; set; }
        public double valor { get; set; }
    }
}
