/*
 * Each option is its own bit, so BiggerSizeOk | IconOnly equals 0x05.
 */
using System;

namespace MovieMaker.Common.Utls
{
    [Flags]
    public enum ThumbnailOptions
    {
        None = 0x00,
        BiggerSizeOk = 0x01,
        InMemoryOnly = 0x02,
        IconOnly = 0x04,
        ThumbnailOnly = 0x08,
        InCacheOnly = 0x10,
    }
}
