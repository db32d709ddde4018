using System.Text.Json;

using Microsoft.AspNetCore.Mvc;

using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Redes.Servicios;

// Ejemplo: el arranque de un back end que configura las peticiones web y CORS con el proveedor.
ProveedorDeOpcionesDeInyeccion v_opciones = new ProveedorDeOpcionesDeInyeccion();
v_opciones.Redes().UsaPeticionesWeb();
v_opciones.Cors().Usa();

WebApplicationBuilder v_builder = WebApplication.CreateBuilder(args);
v_builder.Services.AddSingleton(new JsonSerializerOptions(JsonSerializerDefaults.Web));
v_builder.Services.ConfiguraRedes(v_opciones);
v_builder.Services.ConfiguraCors(v_opciones);

WebApplication v_aplicacion = v_builder.Build();
v_aplicacion.UseCors();

// Reenvía un GET a la dirección indicada y devuelve el texto de la respuesta.
v_aplicacion.MapGet("/reenvia", ([FromQuery(Name = "uri")] string p_uri, IServicioDePeticionesWeb p_servicio) =>
    p_servicio.EnviaAsync(HttpMethod.Get, p_uri, (string)null!));

v_aplicacion.Run();
