/*
 * Checks what the options provider's network and CORS choices add to a service collection. Each
 * test builds a fresh ProveedorDeOpcionesDeInyeccion, records choices through Redes() or Cors(),
 * and hands it to ConfiguraRedes or ConfiguraCors. The result is read from the resolved services,
 * from the registered descriptors, or, for CORS, from the Access-Control-Allow-Origin header of a
 * live Kestrel server started by Servidor.IniciaAsync.
 */
using System.Net.Http;
using System.Text.Json;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Redes.Servicios;

namespace Backend.Tests;

/// <summary>
///  Pruebas de las opciones de inyección: redes, clientes HTTP y CORS.
/// </summary>
public class PruebasDeInyeccion
{
    #region Redes

    [Fact]
    public void RedesRegistraElServicioDePeticionesWebPorAmbito()
    {
        ProveedorDeOpcionesDeInyeccion v_opciones = new ProveedorDeOpcionesDeInyeccion();
        v_opciones.Redes().UsaPeticionesWeb();
        // Redes() has to return the same object on every call; otherwise the UsaPeticionesWeb
        // choice made on one call would not be the one ConfiguraRedes later reads.
        Assert.Same(v_opciones.Redes(), v_opciones.Redes());

        ServiceCollection v_servicios = new ServiceCollection();
        v_servicios.AddSingleton(new JsonSerializerOptions(JsonSerializerDefaults.Web));
        v_servicios.ConfiguraRedes(v_opciones);

        using ServiceProvider v_proveedor = v_servicios.BuildServiceProvider();
        using IServiceScope v_ambito1 = v_proveedor.CreateScope();
        using IServiceScope v_ambito2 = v_proveedor.CreateScope();
        // Equal within one scope and different across scopes is what a scoped lifetime gives; a
        // singleton would fail the NotSame check and a transient the Same check.
        IServicioDePeticionesWeb v_servicio = v_ambito1.ServiceProvider.GetRequiredService<IServicioDePeticionesWeb>();
        Assert.IsType<ServicioDePeticionesWeb>(v_servicio);
        Assert.Same(v_servicio, v_ambito1.ServiceProvider.GetRequiredService<IServicioDePeticionesWeb>());
        Assert.NotSame(v_servicio, v_ambito2.ServiceProvider.GetRequiredService<IServicioDePeticionesWeb>());
    }

    [Fact]
    public void UsaClienteHttpRegistraClientesConNombreConYSinAccionDeCliente()
    {
        ProveedorDeOpcionesDeInyeccion v_opciones = new ProveedorDeOpcionesDeInyeccion();
        v_opciones.Redes().UsaClienteHttp("uno", c => c.BaseAddress = new Uri("http://127.0.0.1:1/uno/"));
        // The second client passes null for the HttpClient action and sets its address through the
        // builder action instead, so both ways of setting BaseAddress are covered.
        v_opciones.Redes().UsaClienteHttp("dos", null, b => b.ConfigureHttpClient(c => c.BaseAddress = new Uri("http://127.0.0.1:1/dos/")));

        ServiceCollection v_servicios = new ServiceCollection();
        v_servicios.ConfiguraRedes(v_opciones);

        using ServiceProvider v_proveedor = v_servicios.BuildServiceProvider();
        IHttpClientFactory v_fabrica = v_proveedor.GetRequiredService<IHttpClientFactory>();
        // Port 1 is never contacted, because CreateClient only builds the client and the test
        // compares the configured base address.
        Assert.Equal(new Uri("http://127.0.0.1:1/uno/"), v_fabrica.CreateClient("uno").BaseAddress);
        Assert.Equal(new Uri("http://127.0.0.1:1/dos/"), v_fabrica.CreateClient("dos").BaseAddress);
    }

    #endregion

    #region CORS

    /// <summary>
    ///  Pide la raíz de un servidor con CORS configurado por el proveedor y devuelve la cabecera
    ///  Access-Control-Allow-Origin de la respuesta, o null si no la hay.
    /// </summary>
    private static async Task<string?> OrigenPermitidoAsync(ProveedorDeOpcionesDeInyeccion p_opciones, string p_origen)
    {
        await using WebApplication v_aplicacion = await Servidor.IniciaAsync(
            b => b.Services.ConfiguraCors(p_opciones),
            a =>
            {
                // UseCors has to come before the terminal Run, or the middleware would never see
                // the request.
                a.UseCors();
                a.Run(c => c.Response.WriteAsync("ok"));
            });

        using HttpClient v_cliente = new HttpClient();
        using HttpRequestMessage v_peticion = new HttpRequestMessage(HttpMethod.Get, v_aplicacion.Urls.First());
        // Without an Origin header the request is not treated as cross-origin, so no Allow-Origin
        // header would come back.
        v_peticion.Headers.Add("Origin", p_origen);
        using HttpResponseMessage v_respuesta = await v_cliente.SendAsync(v_peticion);
        // A rejected origin still gets the "ok" response, just without the header, which is why
        // the result is null rather than an exception.
        return v_respuesta.Headers.TryGetValues("Access-Control-Allow-Origin", out var v_valores) ? v_valores.Single() : null;
    }

    [Fact]
    public async Task CorsEstandarPermiteCualquierOrigen()
    {
        ProveedorDeOpcionesDeInyeccion v_opciones = new ProveedorDeOpcionesDeInyeccion();
        v_opciones.Cors().Usa();

        // A plain Usa() answers with the wildcard, not with an echo of the origin that was sent.
        Assert.Equal("*", await OrigenPermitidoAsync(v_opciones, "http://cualquiera.example"));
    }

    [Fact]
    public async Task CorsConfiguradoPermiteSoloSusOrigenes()
    {
        ProveedorDeOpcionesDeInyeccion v_opciones = new ProveedorDeOpcionesDeInyeccion();
        v_opciones.Cors().Usa();
        // The later Usa with a policy builder is the one that applies: only the listed origin is
        // echoed, and any other origin gets no header.
        v_opciones.Cors().Usa(p => p.WithOrigins("http://permitido.example"));

        Assert.Equal("http://permitido.example", await OrigenPermitidoAsync(v_opciones, "http://permitido.example"));
        Assert.Null(await OrigenPermitidoAsync(v_opciones, "http://otro.example"));
    }

    [Fact]
    public void CorsQuitadoNoRegistraNada()
    {
        ProveedorDeOpcionesDeInyeccion v_opciones = new ProveedorDeOpcionesDeInyeccion();
        v_opciones.Cors().Usa();
        v_opciones.Cors().Quita();

        ServiceCollection v_servicios = new ServiceCollection();
        v_servicios.ConfiguraCors(v_opciones);

        // Quita after Usa leaves nothing for ConfiguraCors to register, checked on the descriptors
        // without building a provider.
        Assert.DoesNotContain(v_servicios, s => s.ServiceType == typeof(ICorsService));
    }

    #endregion
}
