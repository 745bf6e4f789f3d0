/*
 * Model for one fine row that Dapper fills from comparendos. The joined-in name columns are filled
 * only when a query selects them.
 */
namespace Procesos_app.Models
{
    /// <summary>
    /// A row of comparendos; nombre_inf, nagente, ninfraccion and ntipo_id are names joined in by
    /// the queries.
    /// </summary>
    public class Comparendos
    {
        public string comparendo { get; set; }
        public DateTime fecha { get; set; }
        public string hora { get; set; }
        public string lugar { get; set; }
        public string cedula { get; set; }
        public int tipo_id { get; set; }
        public string placa { get; set; }
        public string infraccion { get; set; }
        /// <summary>
        /// May already include valor_adic, which Procesa_Comp adds when parametros.cobra_adicional
        /// is set.
        /// </summary>
        public double valor { get; set; }
        /// <summary>
        /// Procesa_Rec sets 2 when a payment is staged, and Procesa_Coactivo only picks fines at 1.
        /// </summary>
        public int estado { get; set; }
        public string agente { get; set; }
        /// <summary>
        /// Procesa_Comp stores 2 for polca imports and 1 otherwise.
        /// </summary>
        public int entidad { get; set; }
        public string resol { get; set; }
        /// <summary>
        /// Null when the import carried no date after '0001-01-01'.
        /// </summary>
        public DateTime? fecha_notif { get; set; }
        public bool fotomulta { get; set; }
        public string nombre_inf { get; set; }
        public string nagente { get; set; }
        public string ninfraccion { get; set; }
        public string ntipo_id { get; set; }
    }
}
