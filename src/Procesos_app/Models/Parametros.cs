/*
 * Parameter record that ParametroService reads and updates by id; Procesa_Comp joins it to decide
 * whether valor_adic is charged.
 */
namespace Procesos_app.Models
{
    public class Parametros
    {
        public int id { get; set; }
        public string nombre { get; set; }
        public string ciudad { get; set; }
        public string dir { get; set; }
        public string nit { get; set; }
        public string correo { get; set; }
        public string tel { get; set; }
        public string divipo { get; set; }
        public double vlr_recibo { get; set; }
        public DateTime fin_nueva_ley { get; set; }
        public DateTime fec_ini_interes { get; set; }
        /// <summary>
        /// Written to column fecha_nueva_ley; the mixed case is mapped explicitly in
        /// EditParametros.
        /// </summary>
        public DateTime fecha_Nueva_ley { get; set; }
        /// <summary>
        /// When true, Procesa_Comp adds each import's valor_adic to the fine's valor.
        /// </summary>
        public bool cobra_adicional { get; set; }
        public int dias_persuasivo { get; set; }
        public int dias_coactivo { get; set; }
        public int dias_mdto { get; set; }
        public bool coactivo_man { get; set; }
    }
}
