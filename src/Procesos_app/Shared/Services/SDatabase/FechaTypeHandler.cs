using System.Data;
using Dapper;

namespace Procesos_app.Shared.Services.SDatabase
{
    /// <summary>
    /// Npgsql reads a date column as DateOnly; the models hold dates as DateTime, so Dapper gets
    /// them through this handler.
    /// </summary>
    public class FechaTypeHandler : SqlMapper.TypeHandler<DateTime>
    {
        public override DateTime Parse(object value)
        {
            return value is DateOnly fecha ? fecha.ToDateTime(TimeOnly.MinValue) : (DateTime)value;
        }

        public override void SetValue(IDbDataParameter parameter, DateTime value)
        {
            parameter.Value = value;
        }
    }
}
