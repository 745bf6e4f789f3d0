/*
 * Process-wide static holder for one municipio string that every caller shares.
 */
namespace Procesos_app.Shared.Models
{
    public static class MunicipioSingleton
    {
        /// <summary>
        /// Stays null until Municipio is first assigned; the accessor does no locking.
        /// </summary>
        private static string _municipio;

        public static string Municipio
        {
            get { return _municipio; }
            set { _municipio = value; }
        }
    }

}
