/*
 * An empty public class with no members, so only its type can be referenced.
 */
namespace Valrinor.SDK.Editor.Unigration
{
    public class AssemblyTag
    {
       
    }
}
