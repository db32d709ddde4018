using System.Net.Http;

namespace Dalrazo.Redes.Servicios;

/// <summary>
///  Interfaz para los servicios que proporcionan métodos para enviar peticiones web.
/// </summary>
public interface IServicioDePeticionesWeb
{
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
    string Envia(HttpMethod p_metodo, string p_uri, string p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    string Envia(HttpMethod p_metodo, string p_uri, byte[] p_cuerpo, IDictionary<string, string>? p_cabecera = null,
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    R? Envia<R>(HttpMethod p_metodo, string p_uri, string p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    R? Envia<R>(HttpMethod p_metodo, string p_uri, byte[] p_cuerpo, IDictionary<string, string>? p_cabecera = null,
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    string Envia(HttpMethod p_metodo, string p_uri, object p_cuerpo, IDictionary<string, string>? p_cabecera = null,
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    R? Envia<R>(HttpMethod p_metodo, string p_uri, object p_cuerpo, IDictionary<string, string>? p_cabecera = null,
       System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    Task<string> EnviaAsync(HttpMethod p_metodo, string p_uri, string p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    Task<string> EnviaAsync(HttpMethod p_metodo, string p_uri, byte[] p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    Task<R?> EnviaAsync<R>(HttpMethod p_metodo, string p_uri, string p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    Task<R?> EnviaAsync<R>(HttpMethod p_metodo, string p_uri, byte[] p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    Task<string> EnviaAsync(HttpMethod p_metodo, string p_uri, object p_cuerpo, IDictionary<string, string>? p_cabecera = null, 
            System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);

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
    Task<R?> EnviaAsync<R>(HttpMethod p_metodo, string p_uri, object p_cuerpo, IDictionary<string, string>? p_cabecera = null,
        System.Security.Cryptography.X509Certificates.X509Certificate2? p_certificado = null);
    #endregion
}
