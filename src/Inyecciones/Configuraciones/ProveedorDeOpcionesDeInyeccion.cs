namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
///  Proveedor que guarda un objeto de opciones de inyección por cada tipo.
/// </summary>
public class ProveedorDeOpcionesDeInyeccion
{
    #region Atributos

    /// <summary>
    ///  Opciones guardadas por tipo.
    /// </summary>
    private readonly Dictionary<Type, IOpcionesDeInyeccion> opciones = new Dictionary<Type, IOpcionesDeInyeccion>();

    #endregion

    #region Métodos

    /// <summary>
    ///  Obtiene las opciones guardadas del tipo indicado.
    /// </summary>
    /// <typeparam name="T">
    ///  Tipo de las opciones.
    /// </typeparam>
    /// <returns>
    ///  Opciones guardadas, o null si no hay ninguna de ese tipo.
    /// </returns>
    public T? Dame<T>() where T: class, IOpcionesDeInyeccion
    {
        return opciones.TryGetValue(typeof(T), out IOpcionesDeInyeccion? v_opciones) ? (T)v_opciones : null;
    }

    /// <summary>
    ///  Guarda las opciones indicadas, que sustituyen a las que hubiera del mismo tipo.
    /// </summary>
    /// <typeparam name="T">
    ///  Tipo de las opciones.
    /// </typeparam>
    /// <param name="p_opciones">
    ///  Opciones que se guardan.
    /// </param>
    public void Asigna<T>(T p_opciones) where T: class, IOpcionesDeInyeccion
    {
        opciones[typeof(T)] = p_opciones;
    }

    #endregion
}
