/*
 * Form encoding choices: Automatic 0, UrlEncoded 1, Multipart 2 and Unity 3.
 */
namespace BestHTTP.Forms
{
    public enum HTTPFormUsage
    {
        Automatic,
        UrlEncoded,
        Multipart,
        Unity
    }
}
