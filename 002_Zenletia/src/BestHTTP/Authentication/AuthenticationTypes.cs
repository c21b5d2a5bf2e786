/*
 * Authentication schemes: Unknown is 0, Basic is 1 and Digest is 2.
 */
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
