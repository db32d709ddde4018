/*
 * Exercises IServicioDePeticionesWeb end to end against a loopback Kestrel server whose handler
 * reflects back what it received. xUnit runs InitializeAsync before each test and DisposeAsync
 * after it, so every test gets its own server and its own service. The tests compare the reflected
 * text, or its JSON reading, with what they sent, and check the synchronous Envia and the
 * asynchronous EnviaAsync against the same expectations.
 */
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Redes.Servicios;

namespace Backend.Tests;

/// <summary>
///  Pruebas del servicio de peticiones web contra un servidor Kestrel local.
/// </summary>
public class PruebasDePeticionesWeb: IAsyncLifetime
{
    #region Tipos

    /// <summary>
    ///  Dato de prueba que se envía como JSON y se lee de la respuesta.
    /// </summary>
    public record Dato(string Nombre, int Valor);

    #endregion

    #region Atributos

    /// <summary>
    ///  Servidor que devuelve en /json el cuerpo recibido, en /tipo el tipo del cuerpo como JSON, en
    ///  /no un 404 y en /eco el tipo del cuerpo, las cabeceras X-Prueba y Content-Language y el
    ///  cuerpo, separados por |.
    /// </summary>
    private WebApplication servidor = null!;

    /// <summary>
    ///  Servicio resuelto como lo resuelve una aplicación.
    /// </summary>
    private IServicioDePeticionesWeb servicio = null!;

    #endregion

    #region Inicio y fin

    public async Task InitializeAsync()
    {
        // The /no check comes first, so the 404 goes out without the body being read; every other
        // path reads the whole body before answering.
        servidor = await Servidor.IniciaAsync(_ => { }, a => a.Run(async c =>
        {
            if (c.Request.Path == "/no")
            {
                c.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            string v_cuerpo = await new StreamReader(c.Request.Body).ReadToEndAsync();
            // On /tipo the content type is written as a JSON string so that Envia<string> can read
            // it back. On /eco a POST of "hola" returns "text/plain; charset=utf-8|||hola", where
            // the empty fields are the absent X-Prueba and Content-Language.
            await c.Response.WriteAsync(c.Request.Path == "/json" ? v_cuerpo : c.Request.Path == "/tipo" ? JsonSerializer.Serialize(c.Request.ContentType) :
                $"{c.Request.ContentType}|{c.Request.Headers["X-Prueba"]}|{c.Request.Headers.ContentLanguage}|{v_cuerpo}");
        }));

        ProveedorDeOpcionesDeInyeccion v_opciones = new ProveedorDeOpcionesDeInyeccion();
        v_opciones.Redes().UsaPeticionesWeb();
        ServiceCollection v_servicios = new ServiceCollection();
        v_servicios.AddSingleton(new JsonSerializerOptions(JsonSerializerDefaults.Web));
        v_servicios.ConfiguraRedes(v_opciones);
        // The service is scoped but is taken from the root provider. A provider built with default
        // options does not validate scopes, so this works and gives one instance for the whole
        // test.
        servicio = v_servicios.BuildServiceProvider().GetRequiredService<IServicioDePeticionesWeb>();
    }

    public async Task DisposeAsync()
    {
        await servidor.DisposeAsync();
    }

    /// <summary>
    ///  Dirección de la ruta indicada en el servidor.
    /// </summary>
    private string Uri(string p_ruta) => servidor.Urls.First() + p_ruta;

    #endregion

    #region Cuerpos y respuestas

    [Fact]
    public async Task EnviaCuerposDeTextoBytesObjetoYNinguno()
    {
        Assert.Equal("text/plain; charset=utf-8|||hola", servicio.Envia(HttpMethod.Post, Uri("/eco"), "hola"));
        Assert.Equal("text/plain; charset=utf-8|||hola", await servicio.EnviaAsync(HttpMethod.Put, Uri("/eco"), "hola"));
        // A byte array is sent with no Content-Type at all, so the first field is empty.
        Assert.Equal("|||bytes", servicio.Envia(HttpMethod.Post, Uri("/eco"), Encoding.UTF8.GetBytes("bytes")));
        Assert.Equal("|||bytes", await servicio.EnviaAsync(HttpMethod.Post, Uri("/eco"), Encoding.UTF8.GetBytes("bytes")));
        // The (object) cast selects the object overload, which labels the body application/json.
        // The camelCase names in the body match the Web-default options registered in
        // InitializeAsync.
        Assert.Equal("application/json; charset=utf-8|||{\"nombre\":\"uno\",\"valor\":1}", servicio.Envia(HttpMethod.Post, Uri("/eco"), (object)new Dato("uno", 1)));
        Assert.Equal("application/json; charset=utf-8|||{\"nombre\":\"uno\",\"valor\":1}", await servicio.EnviaAsync(HttpMethod.Post, Uri("/eco"), (object)new Dato("uno", 1)));
        // A null body sends no content, so there is no type and no body, only the three
        // separators.
        Assert.Equal("|||", servicio.Envia(HttpMethod.Get, Uri("/eco"), (string)null!));
        Assert.Equal("|||", await servicio.EnviaAsync(HttpMethod.Get, Uri("/eco"), (byte[])null!));
    }

    [Fact]
    public async Task LeeLaRespuestaComoTipo()
    {
        Dato v_dato = new Dato("dos", 2);
        Assert.Equal(v_dato, servicio.Envia<Dato>(HttpMethod.Post, Uri("/json"), (object)v_dato));
        Assert.Equal(v_dato, servicio.Envia<Dato>(HttpMethod.Post, Uri("/json"), Encoding.UTF8.GetBytes("{\"nombre\":\"dos\",\"valor\":2}")));
        Assert.Equal(v_dato, await servicio.EnviaAsync<Dato>(HttpMethod.Post, Uri("/json"), "{\"nombre\":\"dos\",\"valor\":2}"));
        // A body holding the JSON literal null reads back as a null Dato instead of throwing.
        Assert.Null(await servicio.EnviaAsync<Dato>(HttpMethod.Post, Uri("/json"), "null"));
        // Un objeto sale como JSON también cuando se lee la respuesta como tipo.
        Assert.Equal("application/json; charset=utf-8", servicio.Envia<string>(HttpMethod.Post, Uri("/tipo"), (object)v_dato));
        Assert.Equal("application/json; charset=utf-8", await servicio.EnviaAsync<string>(HttpMethod.Post, Uri("/tipo"), (object)v_dato));
        // A GET to /json without a body gets an empty response, and empty text is not valid JSON,
        // so reading it as Dato throws.
        await Assert.ThrowsAsync<JsonException>(() => servicio.EnviaAsync<Dato>(HttpMethod.Get, Uri("/json"), (string)null!));
    }

    #endregion

    #region Cabeceras

    [Fact]
    public async Task EnviaCabecerasDePeticionYDeContenido()
    {
        // Content-Type and Content-Language are content headers and X-Prueba is a request header;
        // all three reach the server only if each is placed in the right collection.
        Dictionary<string, string> v_cabecera = new Dictionary<string, string>
        {
            ["Content-Type"] = "application/json",
            ["Content-Language"] = "es",
            ["X-Prueba"] = "1",
        };

        // The dictionary's Content-Type replaces the text/plain; charset=utf-8 that a string body
        // would otherwise get.
        Assert.Equal("application/json|1|es|{}", servicio.Envia(HttpMethod.Post, Uri("/eco"), "{}", v_cabecera));
        Assert.Equal("application/json|1|es|{}", await servicio.EnviaAsync(HttpMethod.Post, Uri("/eco"), "{}", v_cabecera));
        // Sin cuerpo, las cabeceras de contenido se dejan fuera y las de la petición se envían.
        Assert.Equal("|1||", await servicio.EnviaAsync(HttpMethod.Get, Uri("/eco"), (string)null!, v_cabecera));
        // Un diccionario vacío quita el text/plain del cuerpo de texto.
        Assert.Equal("|||hola", servicio.Envia(HttpMethod.Post, Uri("/eco"), "hola", new Dictionary<string, string>()));
    }

    #endregion

    #region Errores

    [Fact]
    public async Task UnEstadoFueraDe2xxLanzaHttpRequestExceptionConLaFrase()
    {
        // Both call forms report a non-2xx status the same way: an HttpRequestException whose
        // message is the server's reason phrase.
        Assert.Equal("Not Found", Assert.Throws<HttpRequestException>(() => servicio.Envia(HttpMethod.Get, Uri("/no"), (string)null!)).Message);
        Assert.Equal("Not Found", (await Assert.ThrowsAsync<HttpRequestException>(() => servicio.EnviaAsync(HttpMethod.Get, Uri("/no"), (string)null!))).Message);
    }

    #endregion

    #region Certificado

    /// <summary>
    ///  Crea un certificado autofirmado con el uso de clave extendido indicado.
    /// </summary>
    private static X509Certificate2 CreaCertificado(string p_nombre, string p_uso)
    {
        using RSA v_clave = RSA.Create(2048);
        CertificateRequest v_solicitud = new CertificateRequest($"CN={p_nombre}", v_clave, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // The extended key usage is non-critical and holds only the usage passed in, which lets
        // one helper build both the server certificate and the client certificate.
        v_solicitud.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid(p_uso) }, false));
        SubjectAlternativeNameBuilder v_nombres = new SubjectAlternativeNameBuilder();
        v_nombres.AddIpAddress(System.Net.IPAddress.Loopback);
        v_solicitud.CertificateExtensions.Add(v_nombres.Build());
        using X509Certificate2 v_certificado = v_solicitud.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        // The certificate is exported with its private key and loaded again as a new instance. The
        // first instance and the RSA key are disposed on return, and the caller owns the copy.
        return X509CertificateLoader.LoadPkcs12(v_certificado.Export(X509ContentType.Pfx), null);
    }

    [Fact]
    public async Task PresentaElCertificadoDeCliente()
    {
        using X509Certificate2 v_servidor = CreaCertificado("127.0.0.1", "1.3.6.1.5.5.7.3.1");
        using X509Certificate2 v_cliente = CreaCertificado("cliente", "1.3.6.1.5.5.7.3.2");
        using X509Store v_almacen = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        // Adding the server certificate to the current user's root store lets default chain
        // validation accept it; the finally block removes it even when an assertion fails.
        v_almacen.Open(OpenFlags.ReadWrite);
        v_almacen.Add(v_servidor);
        try
        {
            // Kestrel requires a client certificate and its validation callback accepts any
            // certificate, so the handler sees whatever the service presented and writes its
            // thumbprint, or ninguno if none arrived.
            await using WebApplication v_aplicacion = await Servidor.IniciaAsync(_ => { },
                a => a.Run(c => c.Response.WriteAsync(c.Connection.ClientCertificate?.Thumbprint ?? "ninguno")),
                l => l.UseHttps(new HttpsConnectionAdapterOptions
                {
                    ServerCertificate = v_servidor,
                    ClientCertificateMode = ClientCertificateMode.RequireCertificate,
                    ClientCertificateValidation = (_, _, _) => true,
                }));

            string v_uri = v_aplicacion.Urls.First();
            // Headers are null and the client certificate is the fifth argument; a matching
            // thumbprint shows the certificate was sent during the TLS handshake.
            Assert.Equal(v_cliente.Thumbprint, servicio.Envia(HttpMethod.Get, v_uri, (string)null!, null, v_cliente));
            Assert.Equal(v_cliente.Thumbprint, await servicio.EnviaAsync(HttpMethod.Get, v_uri, (string)null!, null, v_cliente));
        }
        finally
        {
            v_almacen.Remove(v_servidor);
        }
    }

    #endregion
}
