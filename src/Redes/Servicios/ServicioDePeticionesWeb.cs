using System.Net.Http;
using System.Text;
using System.Text.Json;

using Microsoft.Net.Http.Headers;

using static System.Net.Mime.MediaTypeNames;

namespace Dalrazo.Redes.Servicios;

/// <summary>
///  Implementación del servicio que proporciona métodos para enviar peticiones web.
/// </summary>
public class ServicioDePeticionesWeb: IServicioDePeticionesWeb
{
    /// <summary>
    ///  Opciones de la serialización.
    /// </summary>
    private readonly JsonSerializerOptions opciones;

    /// <summary>
    ///  Inicializa con las opciones indicadas.
    /// </summary>
    /// <param name="p_opciones">
    ///  Opciones de la serialización.
    /// </param>
    public ServicioDePeticionesWeb(JsonSerializerOptions p_opciones)
    {
        // These options serialise object bodies and deserialise every typed reply. The scoped
        // registration resolves this constructor, so the container must also be able to supply
        // JsonSerializerOptions.
        opciones = p_opciones;
    }

    #region Síncrono

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta.
    /// </summary>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta texto que se haya obtenido de la fuente y que representa la respuesta.
    /// </returns>
    public string Envia(HttpMethod p_metodo, string p_uri, string p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        // A null body sends the request without content. A non-null string goes out as
        // StringContent, which encodes it as UTF-8 and marks it text/plain. The header dictionary
        // can replace that media type.
        return Envia(p_metodo, p_uri, p_cuerpo == null ? null : new StringContent(p_cuerpo), p_cabecera, p_certificado);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta.
    /// </summary>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta texto que se haya obtenido de la fuente y que representa la respuesta.
    /// </returns>
    public string Envia(HttpMethod p_metodo, string p_uri, byte[] p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        // ByteArrayContent carries no Content-Type of its own, so the header dictionary is the
        // only way to give the bytes a media type.
        return Envia(p_metodo, p_uri, p_cuerpo == null ? null : new ByteArrayContent(p_cuerpo), p_cabecera, p_certificado);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta.
    /// </summary>
    /// <typeparam name="R">
    ///  Tipo esperado para la respuesta.
    /// </typeparam>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta que se haya obtenido de la fuente y que representa la respuesta en el formato indicado.
    /// </returns>
    public R? Envia<R>(HttpMethod p_metodo, string p_uri, string p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        // The reply text must be JSON for R. An empty reply throws JsonException. A reply of the
        // literal null returns the default of R.
        return JsonSerializer.Deserialize<R>(Envia(p_metodo, p_uri, p_cuerpo, p_cabecera, p_certificado), opciones);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta.
    /// </summary>
    /// <typeparam name="R">
    ///  Tipo esperado para la respuesta.
    /// </typeparam>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta que se haya obtenido de la fuente y que representa la respuesta en el formato indicado.
    /// </returns>
    public R? Envia<R>(HttpMethod p_metodo, string p_uri, byte[] p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        return JsonSerializer.Deserialize<R>(Envia(p_metodo, p_uri, p_cuerpo, p_cabecera, p_certificado), opciones);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta.
    /// </summary>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta que se haya obtenido de la fuente y que representa la respuesta en el formato indicado.
    /// </returns>
    public string Envia(HttpMethod p_metodo, string p_uri, object p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        // Serialising with the runtime type writes the members of the concrete type. The body goes
        // out as UTF-8 marked application/json; any header dictionary clears that media type, and
        // only its own Content-Type, if it has one, takes its place.
        return Envia(p_metodo, p_uri, p_cuerpo == null ? null : new StringContent(JsonSerializer.Serialize(p_cuerpo, p_cuerpo.GetType(), opciones),
            Encoding.UTF8, Application.Json), p_cabecera, p_certificado);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta.
    /// </summary>
    /// <typeparam name="R">
    ///  Tipo esperado para la respuesta.
    /// </typeparam>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta que se haya obtenido de la fuente y que representa la respuesta en el formato indicado.
    /// </returns>
    public R? Envia<R>(HttpMethod p_metodo, string p_uri, object p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        // The object overload writes the body as JSON; a null body is sent without content.
        return JsonSerializer.Deserialize<R>(Envia(p_metodo, p_uri, p_cuerpo, p_cabecera, p_certificado), opciones);
    }

    #endregion

    #region Asíncrono

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta de forma asíncrona.
    /// </summary>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta texto que se haya obtenido de la fuente y que representa la respuesta.
    /// </returns>
    public async Task<string> EnviaAsync(HttpMethod p_metodo, string p_uri, string p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        return await EnviaAsync(p_metodo, p_uri, p_cuerpo == null ? null : new StringContent(p_cuerpo), p_cabecera, p_certificado);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta de forma asíncrona.
    /// </summary>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta texto que se haya obtenido de la fuente y que representa la respuesta.
    /// </returns>
    public async Task<string> EnviaAsync(HttpMethod p_metodo, string p_uri, byte[] p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        return await EnviaAsync(p_metodo, p_uri, p_cuerpo == null ? null : new ByteArrayContent(p_cuerpo), p_cabecera, p_certificado);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta de forma asíncrona.
    /// </summary>
    /// <typeparam name="R">
    ///  Tipo esperado para la respuesta.
    /// </typeparam>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta que se haya obtenido de la fuente y que representa la respuesta en el formato indicado.
    /// </returns>
    public async Task<R?> EnviaAsync<R>(HttpMethod p_metodo, string p_uri, string p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        return JsonSerializer.Deserialize<R>(await EnviaAsync(p_metodo, p_uri, p_cuerpo, p_cabecera, p_certificado), opciones);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta de forma asíncrona.
    /// </summary>
    /// <typeparam name="R">
    ///  Tipo esperado para la respuesta.
    /// </typeparam>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta que se haya obtenido de la fuente y que representa la respuesta en el formato indicado.
    /// </returns>
    public async Task<R?> EnviaAsync<R>(HttpMethod p_metodo, string p_uri, byte[] p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        return JsonSerializer.Deserialize<R>(await EnviaAsync(p_metodo, p_uri, p_cuerpo, p_cabecera, p_certificado), opciones);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta de forma asíncrona.
    /// </summary>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta que se haya obtenido de la fuente y que representa la respuesta en el formato indicado.
    /// </returns>
    public async Task<string> EnviaAsync(HttpMethod p_metodo, string p_uri, object p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        return await EnviaAsync(p_metodo, p_uri, p_cuerpo == null ? null : new StringContent(JsonSerializer.Serialize(p_cuerpo, p_cuerpo.GetType(), opciones), 
            Encoding.UTF8, Application.Json), p_cabecera, p_certificado);
    }

    /// <summary>
    ///  Realiza una petición web en el formato indicado para la respuesta de forma asíncrona.
    /// </summary>
    /// <typeparam name="R">
    ///  Tipo esperado para la respuesta.
    /// </typeparam>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta que se haya obtenido de la fuente y que representa la respuesta en el formato indicado.
    /// </returns>
    public async Task<R?> EnviaAsync<R>(HttpMethod p_metodo, string p_uri, object p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        return JsonSerializer.Deserialize<R>(await EnviaAsync(p_metodo, p_uri, p_cuerpo, p_cabecera, p_certificado), opciones);
    }

    #endregion

    #region Privado

    /// <summary>
    ///  Realiza una petición web.
    /// </summary>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta texto que se haya obtenido de la fuente y que representa la respuesta.
    /// </returns>
    /// <exception cref="HttpRequestException">
    ///  Si se da un error al procesar la petición.
    /// </exception>
    private string Envia(HttpMethod p_metodo, string p_uri, HttpContent? p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        // Each call builds its own handler and client, so the certificate applies only to this
        // request and no connection is reused between calls. Disposing the client also disposes
        // the handler.
        HttpClientHandler v_controlador = new HttpClientHandler();
        if (p_certificado != null)
        {
            v_controlador.ClientCertificates.Add(p_certificado);
        }

        using (HttpClient v_cliente = new HttpClient(v_controlador))
        {
            v_cliente.DefaultRequestHeaders.Clear();

            HttpRequestMessage v_peticion = new HttpRequestMessage();
            v_peticion.Method = p_metodo;
            // The address must be absolute. A relative or malformed one throws UriFormatException
            // before anything is sent.
            v_peticion.RequestUri = new Uri(p_uri);
            if (p_cuerpo != null)
            {
                v_peticion.Content = p_cuerpo;
            }

            if (p_cabecera != null)
            {
                if (p_cuerpo != null)
                {
                    // Any header dictionary, even an empty one, removes the Content-Type that
                    // StringContent set. The body then travels without a media type unless the
                    // dictionary supplies one.
                    v_peticion.Content.Headers.Clear();
                }

                v_peticion.Headers.Clear();
                foreach (var v_cabecera in p_cabecera)
                {
                    // Names in this list go to the content headers, because the request header
                    // collection does not accept content header names. When there is no body,
                    // these entries are dropped without notice.
                    if (v_cabecera.Key.Equals(HeaderNames.ContentDisposition, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentEncoding, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentLanguage, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentLength, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentLocation, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentMD5, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentRange, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentSecurityPolicy, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentSecurityPolicyReportOnly, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.Allow, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.Expires, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.LastModified, StringComparison.OrdinalIgnoreCase))
                    {
                        if (p_cuerpo != null)
                        {
                            v_peticion.Content.Headers.TryAddWithoutValidation(v_cabecera.Key, v_cabecera.Value);
                        }
                    }
                    else if (v_cabecera.Key.Equals(HeaderNames.ContentType, StringComparison.OrdinalIgnoreCase))
                    {
                        if (p_cuerpo != null)
                        {
                            // Parse throws FormatException for an invalid media type. Without a
                            // body the value is ignored.
                            v_peticion.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(v_cabecera.Value);
                        }
                    }
                    else
                    {
                        // TryAddWithoutValidation returns false for a name the request headers
                        // refuse. The result is not checked, so such an entry is silently left
                        // out.
                        v_peticion.Headers.TryAddWithoutValidation(v_cabecera.Key, v_cabecera.Value);
                    }
                }
            }

            // Send blocks the calling thread until the response headers arrive.
            HttpResponseMessage v_respuesta = v_cliente.Send(v_peticion);
            if (!v_respuesta.IsSuccessStatusCode)
            {
                // Any status outside 2xx ends here. The exception carries only the reason phrase,
                // so the status code and the reply body are not available to the caller.
                throw new HttpRequestException(v_respuesta.ReasonPhrase ?? "");
            }

            using (Stream v_flujo = v_respuesta.Content.ReadAsStream())
            {
                using (StreamReader v_respuestaTexto = new StreamReader(v_flujo, Encoding.UTF8))
                {
                    // The text is decoded as UTF-8 whatever charset the server declares. A byte
                    // order mark, if present, still selects its own encoding.
                    return v_respuestaTexto.ReadToEnd();
                }
            }
        }
    }

    /// <summary>
    ///  Realiza una petición web de forma asíncrona.
    /// </summary>
    /// <param name="p_metodo">
    ///  Nombre del método.
    /// </param>
    /// <param name="p_uri">
    ///  Dirección que recibirá la petición.
    /// </param>
    /// <param name="p_cuerpo">
    ///  Cuerpo de la petición.
    /// </param>
    /// <param name="p_cabecera">
    ///  Cabecera de la petición.
    /// </param>
    /// <param name="p_certificado">
    ///  Certificado de cifrado para las comunicaciones.
    /// </param>
    /// <returns>
    ///  Respuesta texto que se haya obtenido de la fuente y que representa la respuesta.
    /// </returns>
    /// <exception cref="HttpRequestException">
    ///  Si se da un error al procesar la petición.
    /// </exception>
    private async Task<string> EnviaAsync(HttpMethod p_metodo, string p_uri, HttpContent? p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null)
    {
        // As in the synchronous version, each call gets its own handler and client, scoped to this
        // request and its certificate.
        HttpClientHandler v_controlador = new HttpClientHandler();
        if (p_certificado != null)
        {
            v_controlador.ClientCertificates.Add(p_certificado);
        }

        using (HttpClient v_cliente = new HttpClient(v_controlador))
        {
            v_cliente.DefaultRequestHeaders.Clear();

            HttpRequestMessage v_peticion = new HttpRequestMessage();
            v_peticion.Method = p_metodo;
            v_peticion.RequestUri = new Uri(p_uri);
            if (p_cuerpo != null)
            {
                v_peticion.Content = p_cuerpo;
            }

            if (p_cabecera != null)
            {
                if (p_cuerpo != null)
                {
                    // Clearing the content headers drops StringContent's media type, so
                    // Content-Type must come from the dictionary.
                    v_peticion.Content.Headers.Clear();
                }

                v_peticion.Headers.Clear();
                foreach (var v_cabecera in p_cabecera)
                {
                    if (v_cabecera.Key.Equals(HeaderNames.ContentDisposition, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentEncoding, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentLanguage, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentLength, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentLocation, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentMD5, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentRange, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentSecurityPolicy, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.ContentSecurityPolicyReportOnly, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.Allow, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.Expires, StringComparison.OrdinalIgnoreCase) ||
                        v_cabecera.Key.Equals(HeaderNames.LastModified, StringComparison.OrdinalIgnoreCase))
                    {
                        if (p_cuerpo != null)
                        {
                            // Unlike the synchronous path, Add validates the name and the value. A
                            // malformed one throws FormatException instead of being skipped.
                            v_peticion.Content.Headers.Add(v_cabecera.Key, v_cabecera.Value);
                        }
                    }
                    else if (v_cabecera.Key.Equals(HeaderNames.ContentType, StringComparison.OrdinalIgnoreCase))
                    {
                        if (p_cuerpo != null)
                        {
                            v_peticion.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(v_cabecera.Value);
                        }
                    }
                    else
                    {
                        // Add throws, rather than ignoring, a malformed entry or a name this
                        // collection refuses. A bad header dictionary therefore fails the whole
                        // call before anything is sent.
                        v_peticion.Headers.Add(v_cabecera.Key, v_cabecera.Value);
                    }
                }
            }

            // No cancellation token is passed, so the only limit on the wait is the client's
            // default timeout.
            HttpResponseMessage v_respuesta = await v_cliente.SendAsync(v_peticion);
            if (!v_respuesta.IsSuccessStatusCode)
            {
                // Only the reason phrase is kept; the status code and the reply body are lost.
                throw new HttpRequestException(v_respuesta.ReasonPhrase ?? "");
            }

            using (Stream v_flujo = await v_respuesta.Content.ReadAsStreamAsync())
            {
                using (StreamReader v_respuestaTexto = new StreamReader(v_flujo, Encoding.UTF8))
                {
                    return v_respuestaTexto.ReadToEnd();
                }
            }
        }
    }

    #endregion
}
