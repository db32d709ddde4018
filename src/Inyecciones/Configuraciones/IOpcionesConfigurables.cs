namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
///  Interfaz de las opciones que admiten varias configuraciones.
/// </summary>
/// <typeparam name="T">
///  Tipo de las configuraciones.
/// </typeparam>
public interface IOpcionesConfigurables<T>
{
    #region Propiedades

    /// <summary>
    ///  Configuraciones.
    /// </summary>
    IList<T> Configuraciones { get; }

    #endregion
}
