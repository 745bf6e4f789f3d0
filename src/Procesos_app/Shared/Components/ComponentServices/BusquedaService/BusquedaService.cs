/*
 * Holds the most recently captured comparendo so one component can store it and another can read
 * it later. Each call replaces the previous value. The value is null until the first capture, and
 * the method completes without awaiting anything.
 */
using System;
using Microsoft.AspNetCore.Components.Routing;
using System.Runtime;
using System.Numerics;

namespace Procesos_app.Shared.Components.ComponentServices.BusquedaService
{
    public class BusquedaService
    {
        public string ultimoComparendoCaptured;

        public async Task<string> ComparendoCapturado(string comparendo)
        {
            ultimoComparendoCaptured = comparendo;
            Console.WriteLine("comparendo desde el servicio: " + ultimoComparendoCaptured);
            return ultimoComparendoCaptured;
        }

        public string ObtenerUltimoComparendoCapturado()
        {

            return ultimoComparendoCaptured;
        }
    }
}
