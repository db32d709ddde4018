using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Redes.Configuraciones;

/// <summary>
///  Opciones para la configuración de CORS.
/// </summary>
public class OpcionesDeInyeccionDeCors: IOpcionesDeInyeccion, IOpcionesConfigurablesUnicas<OpcionesDeInyeccionDeCors.IConfiguracion>
{
    #region Opciones

    /// <summary>
    ///  Interfaz de la configuración de CORS.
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

    #region CORS estándar

    /// <summary>
    ///  Configuración estándar de CORS.
    /// </summary>
    private class ConfiguracionEstandar: IConfiguracion
    {
        /// <summary>
        ///  Inicializa la configuración estándar.
        /// </summary>
        public ConfiguracionEstandar()
        {
            
        }

        #region Métodos

        /// <summary>
        ///  Configura los servicios indicados.
        /// </summary>
        /// <param name="p_servicios">
        ///  Servicios que se desean configurar.
        /// </param>
        public void Configura(IServiceCollection p_servicios)
        {
            // This default policy accepts any origin, any method and any header. It only takes
            // effect where the application's pipeline applies CORS.
            p_servicios.AddCors(options =>
            {
                options.AddDefaultPolicy(builder =>
                {
                    builder.AllowAnyOrigin()
                        .AllowAnyMethod()
                        .AllowAnyHeader();
                });
            });
        }

        #endregion
    }

    #endregion

    #region CORS configurado

    /// <summary>
    ///  Configuración de CORS con las opciones indicadas.
    /// </summary>
    private class Configuracion: IConfiguracion
    {
        #region Atributos

        /// <summary>
        ///  Opciones de configuración de CORS.
        /// </summary>
        private readonly Action<CorsPolicyBuilder> opciones;

        #endregion

        #region Constructor

        /// <summary>
        ///  Inicializa configurando CORS.
        /// </summary>
        /// <param name="p_opciones">
        ///  Opciones de configuración de CORS.
        /// </param>
        public Configuracion(Action<CorsPolicyBuilder> p_opciones)
        {
            opciones = p_opciones;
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
            p_servicios.AddCors(options =>
            {
                // The caller's action builds the default policy. It runs when CorsOptions are
                // first resolved, not at this point.
                options.AddDefaultPolicy(opciones);
            });
        }

        #endregion
    }
    #endregion

    #endregion

    #region Atributos

    /// <summary>
    ///  Configuración actual.
    /// </summary>
    private IConfiguracion? configuracion;

    #endregion

    #region IOpcionesConfigurablesUnicas

    /// <summary>
    ///  Configuración actual.
    /// </summary>
    IConfiguracion? IOpcionesConfigurablesUnicas<IConfiguracion>.Configuracion
    {
        // This is an explicit interface member, so the setting is reachable only through
        // IOpcionesConfigurablesUnicas. It holds a single configuration, and each assignment
        // replaces the previous one.
        get => configuracion;
        set => configuracion = value;
    }

    #endregion

    #region Métodos

    /// <summary>
    ///  Aplica la configuración actual a los servicios indicados.
    /// </summary>
    internal void Configura(IServiceCollection p_servicios)
    {
        // With no configuration chosen, AddCors is never called and no CORS services are
        // registered.
        configuracion?.Configura(p_servicios);
    }

    #endregion

    #region OpcionesDeInyeccionDeCors

    /// <summary>
    ///  Quita la configuración actual (CORS no se configura).
    /// </summary>
    public void Quita()
    {
        // After this call, Configura registers nothing for CORS.
        configuracion = null;
    }

    /// <summary>
    ///  Usa la configuración estándar de CORS.
    /// </summary>
    public void Usa()
    {
        // This replaces any configuration set before, including a custom one.
        configuracion = new ConfiguracionEstandar();
    }

    /// <summary>
    ///  Usa la configuración de CORS que se indique.
    /// </summary>
    /// <param name="p_opciones">
    ///  Configuración para CORS.
    /// </param>
    public void Usa(Action<CorsPolicyBuilder> p_opciones)
    {
        // This replaces any earlier choice. The action is stored as given and runs only when the
        // options are built.
        configuracion = new Configuracion(p_opciones);
    }

    #endregion
}
