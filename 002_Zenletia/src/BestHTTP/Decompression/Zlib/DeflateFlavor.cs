/*
 * Three internal deflate modes: Store 0, Fast 1 and Slow 2.
 */
namespace BestHTTP.Decompression.Zlib
{
    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }
}
