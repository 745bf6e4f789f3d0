/*
 * Flat data shape for one imported comparendo row, holding the offender's identity and contact
 * fields, vehicle and licence codes, amounts and notification date. DataAnnotations validation
 * checks only three members: comparendo, cedula and fecha.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Procesos_app.Shared.Models;

public class Importados
{
    public int id { get; set; }
    /// <summary>
    /// With default Required settings, validation rejects a null, empty or whitespace-only string
    /// here, and the same holds for cedula.
    /// </summary>
    [Required]
    public string? comparendo { get; set; }
    [Required]
    public string? cedula { get; set; }
    [Required]
    public DateTime fecha { get; set; }
    /// <summary>
    /// The time is kept as free text apart from fecha, so nothing here checks or combines its
    /// format.
    /// </summary>
    public string? hora { get; set; }
    public string? lugar { get; set; }
    public int estado { get; set; }
    public string? placa { get; set; }
    public int tipo_veh { get; set; }
    public int tipo_id { get; set; }
    public string? nombres { get; set; }
    public string? apellidos { get; set; }
    public int edad { get; set; }
    public string? dir { get; set; }
    public string? email { get; set; }
    public string? tel { get; set; }
    public string? ciudad { get; set; }
    /// <summary>
    /// Amounts use float, so large or fractional values can round; vlr_infra and valor_adic share
    /// this type.
    /// </summary>
    public float valor { get; set; }
    public float valor_adic { get; set; }
    public string? divipo_lug { get; set; }
    public string? divipo_placa { get; set; }
    public int tipo_ser { get; set; }
    public string? licencia { get; set; }
    public int categoria_lic { get; set; }
    public string? ciudad_expide { get; set; }
    public int tipo_infractor { get; set; }
    public string? lic_transito { get; set; }
    public string? divipo_lic { get; set; }
    public float localidad { get; set; }
    public string? nombre_emp { get; set; }
    public string? placa_agente { get; set; }
    /// <summary>
    /// polca and fotomulta default to false when a source leaves them unset.
    /// </summary>
    public bool polca { get; set; }
    public string? infraccion { get; set; }
    public bool fotomulta { get; set; }
    public DateTime fecha_not { get; set; }
    public float vlr_infra { get; set; }
}
