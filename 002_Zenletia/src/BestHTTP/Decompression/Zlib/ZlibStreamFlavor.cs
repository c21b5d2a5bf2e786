/*
 * Internal stream framings ZLIB, DEFLATE and GZIP, numbered 1950 to 1952, not from zero.
 */
namespace BestHTTP.Decompression.Zlib
{
    internal enum ZlibStreamFlavor
    {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
