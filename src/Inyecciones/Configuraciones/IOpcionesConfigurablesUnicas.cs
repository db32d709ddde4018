namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
///  Interfaz de las opciones que admiten una única configuración.
/// </summary>
/// <typeparam name="T">
///  Tipo de la configuración.
/// </typeparam>
public interface IOpcionesConfigurablesUnicas<T>
{
    #region Propiedades

    /// <summary>
    ///  Configuración actual.
    /// </summary>
    T? Configuracion { get; set; }

    #endregion
}
