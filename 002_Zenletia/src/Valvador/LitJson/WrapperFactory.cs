/*
 * Parameterless factory delegate that returns an IJsonWrapper instance.
 */
using LitJson;
namespace Valvador.LitJson
{
    public delegate IJsonWrapper WrapperFactory();
}
