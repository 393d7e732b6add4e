/*
 * Enumerations for compression direction, strategy, flush behaviour, block progress and stream
 * format; those without a modifier are internal to the assembly.
 */
namespace BestHTTP.Decompression.Zlib
{
    enum BlockState
    {
        NeedMore,
        BlockDone,
        FinishStarted,
        FinishDone
    }

    public enum CompressionMode
    {
        Compress,
        Decompress
    }

    public enum CompressionStrategy
    {
        Default,
        Filtered,
        HuffmanOnly
    }

    enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }

    public enum FlushType
    {
        /// <summary>
        /// None is the zero value, so default(FlushType) is None.
        /// </summary>
        None,
        Partial,
        Sync,
        Full,
        Finish
    }

    enum ZlibStreamFlavor
    {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
