/*
 * Six log levels, from All at 0 through None at 5.
 */
namespace BestHTTP.Logger
{
    public enum Loglevels
    {
        All,
        Information,
        Warning,
        Error,
        Exception,
        None
    }
}
