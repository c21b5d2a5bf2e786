/*
 * Callbacks that write a value to a JsonWriter: a typed public form and an internal form that
 * takes an object.
 */
using LitJson;
namespace Valvador.LitJson
{
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
    internal delegate void ExporterFunc(object obj, JsonWriter writer);
}
