using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Redes.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
///  Configuración de los servicios de redes.
/// </summary>
public static class ConfiguracionDeRedes
{
    #region Métodos

    /// <summary>
    ///  Configura los servicios indicados.
    /// </summary>
    /// <param name="p_servicios">
    ///  Servicios que hay que configurar.
    /// </param>
    /// <param name="p_opciones">
    ///  Opciones de configuración de los servicios de redes.
    /// </param>
    public static void ConfiguraRedes(this IServiceCollection p_servicios, OpcionesDeInyeccionDeRedes p_opciones)
    {
        // The options' configurations are applied in insertion order. With none added, the
        // collection is left untouched.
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
    public static void ConfiguraRedes(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones)
    {
        // This uses the options kept in the provider, so the Usa calls made earlier through
        // Redes() are the ones applied here.
        p_servicios.ConfiguraRedes(p_opciones.Redes());
    }

    #endregion

    #region Métodos de extensión

    /// <summary>
    ///  Obtiene las opciones de los servicios de redes.
    /// </summary>
    /// <param name="p_proveedor">
    ///  Proveedor de configuraciones.
    /// </param>
    /// <returns>
    ///  Opciones rutina que proporciona las opciones de los servicios de redes.
    /// </returns>
    public static OpcionesDeInyeccionDeRedes Redes(this ProveedorDeOpcionesDeInyeccion p_proveedor)
    {
        // When the provider holds no network options yet, a new instance is stored. Every later
        // call to Redes() then adds to the same list.
        OpcionesDeInyeccionDeRedes? v_opciones = p_proveedor.Dame<OpcionesDeInyeccionDeRedes>();
        if (v_opciones == null)
        {
            v_opciones = new OpcionesDeInyeccionDeRedes();
            p_proveedor.Asigna(v_opciones);
        }

        return v_opciones;
    }

    #endregion
}
