/*
 * Manages users through Dapper on the municipio-specific connection. Passwords are stored only as
 * BCrypt hashes. Add and Reset_key both set the hash of ClaveInicial, Change_key hashes whatever
 * text it is given, and EditUsuarios leaves clave untouched. GetUserByName's prefix search feeds
 * the login endpoint, which then keeps only the exact login and checks the password with
 * ValidatePasswordHash. Each method opens a new connection.
 */
using Dapper;
using Npgsql;
using Procesos_app.Models;
using Procesos_app.Shared.Services.SDatabase;

namespace Procesos_app.Shared.Services.SUser
{
    public interface IUserService
    {
        Task<List<Usuarios>> GetAll();
        Task<Usuarios?> GetUserById(int id);
        Task<List<Usuarios>> GetUserByName(string nombre);
        bool ValidatePasswordHash(string clave, string hash);
        Task<int> EditUsuarios(Usuarios usuario);
        Task<int> Add(Usuarios usuario);
        Task<int> Change_key(int id, string nueva);
        Task<int> Reset_key(int id);
    }

    /// <summary>
    /// Users, with the password kept as a BCrypt hash. A new or reset user gets the default
    /// password "123".
    /// </summary>
    public class UserService : IUserService
    {
        /// <summary>
        /// Plain text password hashed for new and reset users.
        /// </summary>
        private const string ClaveInicial = "123";
        private readonly IConnectionService _connectionService;

        public UserService(IConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        public async Task<List<Usuarios>> GetAll()
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Returns every user ordered by id.
                return connection.Query<Usuarios>("SELECT * FROM usuarios ORDER BY id").ToList();
            }
        }

        public async Task<Usuarios?> GetUserById(int id)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // Null when no user has that id.
                return connection.QueryFirstOrDefault<Usuarios>("SELECT * FROM usuarios WHERE id=@id", new { id });
            }
        }

        /// <summary>
        /// Users whose login or name starts with the given text.
        /// </summary>
        public async Task<List<Usuarios>> GetUserByName(string nombre)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // PostgreSQL LIKE is case-sensitive, e.g. "ana" returns "ana" and "anabel" but not
                // a nombre starting "Ana"; callers needing one user must compare exactly.
                return connection.Query<Usuarios>("SELECT * FROM usuarios WHERE login LIKE @nombre OR nombre LIKE @nombre ORDER BY id", new { nombre = nombre + "%" }).ToList();
            }
        }

        public bool ValidatePasswordHash(string clave, string hash)
        {
            // Rehashes clave with the salt and cost stored in hash and compares the result.
            return BCrypt.Net.BCrypt.Verify(clave, hash);
        }

        public async Task<int> EditUsuarios(Usuarios usuario)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // clave and usuario_creo are not in the SET list, so editing a user keeps the
                // password and creator.
                return connection.Execute(@"UPDATE usuarios SET login=@login,nombre=@nombre,dir=@dir,tel=@tel,correo=@correo,nivel=@nivel,
                    municipio=@municipio,mun=@mun,habilitado=@habilitado WHERE id=@id", usuario);
            }
        }

        public async Task<int> Add(Usuarios usuario)
        {
            // Overwrites any clave the caller supplied and changes the passed object before
            // inserting it.
            usuario.clave = BCrypt.Net.BCrypt.HashPassword(ClaveInicial);
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                return connection.Execute(@"INSERT INTO usuarios(login,nombre,dir,tel,correo,nivel,municipio,mun,habilitado,clave,usuario_creo)
                    VALUES (@login,@nombre,@dir,@tel,@correo,@nivel,@municipio,@mun,@habilitado,@clave,@usuario_creo)", usuario);
            }
        }

        public async Task<int> Change_key(int id, string nueva)
        {
            using (var connection = new NpgsqlConnection(_connectionService.GetConnectionString("DefaultConnectionTemplate")))
            {
                // HashPassword draws a fresh salt each call, so the same password produces a
                // different stored hash every time.
                return connection.Execute("UPDATE usuarios SET clave=@clave WHERE id=@id", new { id, clave = BCrypt.Net.BCrypt.HashPassword(nueva) });
            }
        }

        public async Task<int> Reset_key(int id)
        {
            // Delegates to Change_key with ClaveInicial and returns the number of rows updated, 0
            // for an unknown id.
            return await Change_key(id, ClaveInicial);
        }
    }
}
