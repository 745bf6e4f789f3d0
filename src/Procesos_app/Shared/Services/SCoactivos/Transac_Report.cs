/*
 * Plain data row with an integer transaccion, a DateTime fecha and an integer No; the class itself
 * holds no logic and uses none of the imported namespaces.
 */
using System;
using Dapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Npgsql;
using Procesos_app.Shared.Services.SDatabase;
using Procesos_app.Shared.Services.UserAccesor;

namespace Procesos_app.Shared.Services.SCoactivos
{
    public class Transac_Report
    {
        public int transaccion  { get; set; }            
		public DateTime fecha  { get; set; }   
        public int No  { get; set; }   
    }
}
