using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Redes.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
///  Configuración de las opciones CORS.
/// </summary>
public static class ConfiguracionDeCors
{
    #region Métodos

    /// <summary>
    ///  Configura los servicios indicados.
    /// </summary>
    /// <param name="p_servicios">
    ///  Servicios que hay que configurar.
    /// </param>
    /// <param name="p_opciones">
    ///  Opciones de configuración de CORS.
    /// </param>
    public static void ConfiguraCors(this IServiceCollection p_servicios, OpcionesDeInyeccionDeCors p_opciones)
    {
        // If no configuration was chosen on the options, this registers nothing.
        p_opciones.Configura(p_servicios);
    }

    /// <summary>
    ///  Configura los servicios indicados.
    /// </summary>
    /// <param name="p_servicios">
    ///  Servicios que hay que configurar.
    /// </param>
    /// <param name="p_opciones">
    ///  Proveedor de configuraciones.
    /// </param>
    public static void ConfiguraCors(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones)
    {
        // This uses the options stored in the provider. Without an earlier Usa on that instance,
        // CORS is not registered.
        p_servicios.ConfiguraCors(p_opciones.Cors());
    }

    #endregion

    #region Métodos de extensión

    /// <summary>
    ///  Obtiene las opciones CORS.
    /// </summary>
    /// <param name="p_proveedor">
    ///  Proveedor de configuraciones.
    /// </param>
    /// <returns>
    ///  Opciones rutina que proporciona las opciones CORS.
    /// </returns>
    public static OpcionesDeInyeccionDeCors Cors(this ProveedorDeOpcionesDeInyeccion p_proveedor)
    {
        // When the provider holds no CORS options yet, a new instance is stored. Later calls to
        // Cors() and ConfiguraCors then see the same choice.
        OpcionesDeInyeccionDeCors? v_opciones = p_proveedor.Dame<OpcionesDeInyeccionDeCors>();
        if (v_opciones == null)
        {
            v_opciones = new OpcionesDeInyeccionDeCors();
            p_proveedor.Asigna(v_opciones);
        }

        return v_opciones;
    }

    #endregion
}
