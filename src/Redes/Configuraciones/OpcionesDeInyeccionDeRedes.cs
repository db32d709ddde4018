using System.Net.Http;

using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Redes.Servicios;

namespace Dalrazo.Redes.Configuraciones;

/// <summary>
///  Opciones para la configuración de los servicios de redes.
/// </summary>
public class OpcionesDeInyeccionDeRedes: IOpcionesDeInyeccion, IOpcionesConfigurables<OpcionesDeInyeccionDeRedes.IConfiguracion>
{
    #region Opciones

    /// <summary>
    ///  Interfaz de la configuración de la inyección de dependencias para los servicios de redes.
    /// </summary>
    public interface IConfiguracion
    {
        #region Métodos

        /// <summary>
        ///  Configura los servicios indicados.
        /// </summary>
        /// <param name="p_servicios">
        ///  Servicios que se desean configurar.
        /// </param>
        void Configura(IServiceCollection p_servicios);

        #endregion
    }

    #region Configuración de cliente HTTP

    /// <summary>
    ///  Configuración de la inyección de dependencias para un cliente HTTP con nombre.
    /// </summary>
    private class ConfiguracionClienteHttp: IConfiguracion
    {
        #region Atributos

        /// <summary>
        ///  Nombre de la configuración.
        /// </summary>
        private readonly string nombre;

        /// <summary>
        ///  Acción de configuración del cliente HTTP.
        /// </summary>
        private readonly Action<HttpClient>? cliente;

        /// <summary>
        ///  Opciones de creación del objeto cliente HTTP.
        /// </summary>
        private readonly Action<IHttpClientBuilder>? builder;

        #endregion

        #region Constructor

        /// <summary>
        ///  Inicializa la creación del cliente.
        /// </summary>
        /// <param name="p_nombre">
        ///  Nombre de la configuración.
        /// </param>
        /// <param name="p_cliente">
        ///  Acción de configuración del cliente HTTP.
        /// </param>
        /// <param name="p_builder">
        ///  Opciones de creación del objeto cliente HTTP.
        /// </param>
        public ConfiguracionClienteHttp(string p_nombre, Action<HttpClient>? p_cliente, Action<IHttpClientBuilder>? p_builder)
        {
            // The name identifies the client that IHttpClientFactory hands out. Registering the
            // same name again adds to that client's configuration.
            nombre = p_nombre;
            cliente = p_cliente;
            builder = p_builder;
        }

        #endregion

        #region Métodos

        /// <summary>
        ///  Configura los servicios indicados.
        /// </summary>
        /// <param name="p_servicios">
        ///  Servicios que se desean configurar.
        /// </param>
        public void Configura(IServiceCollection p_servicios)
        {
            if (cliente != null)
            {
                // The builder callback runs after registration in both branches, so it can extend
                // the named client whether or not a client action was given.
                var v_builder = p_servicios.AddHttpClient(nombre, cliente);
                builder?.Invoke(v_builder);
            }
            else
            {
                var v_builder = p_servicios.AddHttpClient(nombre);
                builder?.Invoke(v_builder);
            }
        }

        #endregion
    }

    #endregion
   
    #region Configuración de peticiones web

    /// <summary>
    ///  Configuración de la inyección de dependencias para un servicio de peticiones web.
    /// </summary>
    private class ConfiguracionPeticionesWeb: IConfiguracion
    {
        #region Atributos

        /// <summary>
        ///  Opciones de creación del objeto cliente HTTP.
        /// </summary>
        private readonly Action<IServiceProvider, HttpClient>? cliente;

        /// <summary>
        ///  Opciones de creación del objeto cliente HTTP.
        /// </summary>
        private readonly Action<IHttpClientBuilder>? builder;

        #endregion

        #region Constructor

        /// <summary>
        ///  Inicializa la creación del cliente.
        /// </summary>
        public ConfiguracionPeticionesWeb()
        {
           
        }

        #endregion

        #region Métodos

        /// <summary>
        ///  Configura los servicios indicados.
        /// </summary>
        /// <param name="p_servicios">
        ///  Servicios que se desean configurar.
        /// </param>
        public void Configura(IServiceCollection p_servicios)
        {
            // Scoped: one instance per scope. Resolving it needs JsonSerializerOptions in the
            // container, because that is the constructor's only dependency.
            p_servicios.AddScoped<IServicioDePeticionesWeb, ServicioDePeticionesWeb>();
        }

        #endregion
    }

    #endregion
    
    #endregion

    #region Atributos

    /// <summary>
    ///  Configuraciones.
    /// </summary>
    private IList<IConfiguracion> configuraciones = new List<IConfiguracion>();

    #endregion

    #region IOpcionesConfigurables

    /// <summary>
    ///  Configuraciones.
    /// </summary>
    IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;

    #endregion

    #region OpcionesDeInyeccionDeRedes

    /// <summary>
    ///  Aplica las configuraciones a los servicios indicados.
    /// </summary>
    internal void Configura(IServiceCollection p_servicios)
    {
        // Configurations apply in the order they were added. Later registrations of the same
        // service type win when a single instance is resolved.
        foreach (IConfiguracion v_configuracion in configuraciones)
        {
            v_configuracion.Configura(p_servicios);
        }
    }

    #region Servicio de peticiones web

    /// <summary>
    ///  Usa los servicios de peticiones web.
    /// </summary>
    public void UsaPeticionesWeb()
    {
        // Calls are not deduplicated. Calling this twice adds the scoped registration twice.
        configuraciones.Add(new ConfiguracionPeticionesWeb());
    }

    #endregion

    #region Cliente HTTP

    /// <summary>
    ///  Usa un cliente HTTP con el nombre indicado.
    /// </summary>
    /// <param name="p_nombre">
    ///  Nombre del cliente HTTP.
    /// </param>
    /// <param name="p_cliente">
    ///  Acción de configuración del cliente HTTP.
    /// </param>
    /// <param name="p_builder">
    ///  Opciones de creación del objeto cliente HTTP.
    /// </param>
    public void UsaClienteHttp(string p_nombre, Action<HttpClient>? p_cliente = null, Action<IHttpClientBuilder>? p_builder = null)
    {
        configuraciones.Add(new ConfiguracionClienteHttp(p_nombre, p_cliente, p_builder));
    }

    #endregion

    #endregion
}
