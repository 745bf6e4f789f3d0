namespace Procesos_app.Models
{
    /// <summary>
    /// nivel 2 is Administrador; clave holds the BCrypt hash of the password.
    /// </summary>
    public class Usuarios
    {
        public int id { get; set; }
        public string login { get; set; }
        public string nombre { get; set; }
        public string dir { get; set; }
        public string tel { get; set; }
        public string correo { get; set; }
        public int nivel { get; set; }
        public int municipio { get; set; }
        public string mun { get; set; }
        public bool habilitado { get; set; }
        public string clave { get; set; }
        public string usuario_creo { get; set; }
    }
}
