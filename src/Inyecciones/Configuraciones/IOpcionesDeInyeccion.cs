namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
///  Interfaz de las opciones de la inyección de dependencias que guarda el proveedor de opciones.
/// </summary>
public interface IOpcionesDeInyeccion
{
}
