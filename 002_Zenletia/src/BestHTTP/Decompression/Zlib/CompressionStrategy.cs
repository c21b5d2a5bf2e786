/*
 * Deflate strategies Default 0, Filtered 1 and HuffmanOnly 2, as in zlib.
 */
namespace BestHTTP.Decompression.Zlib
{
    public enum CompressionStrategy
    {
        Default,
        Filtered,
        HuffmanOnly
    }
}
