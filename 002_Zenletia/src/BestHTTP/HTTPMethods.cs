/*
 * The HTTP verbs a request can use, from Get at 0 to Patch at 5.
 */
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}
