/*
 * Five internal conditions, from InArray at 0 through Value at 4.
 */
namespace Valvador.LitJson
{
    internal enum Condition
    {
        InArray, InObject, NotAProperty, Property, Value
    }
}
