using System.Net;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace Backend.Tests;

/// <summary>
///  Servidor Kestrel de pruebas en 127.0.0.1, con un puerto libre.
/// </summary>
internal static class Servidor
{
    #region Métodos

    /// <summary>
    ///  Crea e inicia un servidor.
    /// </summary>
    /// <param name="p_servicios">
    ///  Configuración de los servicios.
    /// </param>
    /// <param name="p_tuberia">
    ///  Configuración de la tubería.
    /// </param>
    /// <param name="p_escucha">
    ///  Configuración de la escucha (HTTPS, por ejemplo).
    /// </param>
    /// <returns>
    ///  Servidor iniciado; su dirección está en Urls.
    /// </returns>
    public static async Task<WebApplication> IniciaAsync(Action<WebApplicationBuilder> p_servicios, Action<WebApplication> p_tuberia,
        Action<Microsoft.AspNetCore.Server.Kestrel.Core.ListenOptions>? p_escucha = null)
    {
        WebApplicationBuilder v_builder = WebApplication.CreateBuilder();
        v_builder.Logging.ClearProviders();
        v_builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, 0, l => p_escucha?.Invoke(l)));
        p_servicios(v_builder);

        WebApplication v_aplicacion = v_builder.Build();
        p_tuberia(v_aplicacion);
        await v_aplicacion.StartAsync();
        return v_aplicacion;
    }

    #endregion
}
