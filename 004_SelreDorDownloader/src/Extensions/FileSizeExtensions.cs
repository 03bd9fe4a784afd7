/*
 * Converts bytes to megabytes of 1024 × 1024 bytes, rounded to two decimals: 1,572,864 bytes gives
 * 1.5.
 */
namespace SelreDor.Downloader.Extensions;
internal static class FileSizeExtensions
{
    public static float ToMegabytes(this long bytes) => (float)Math.Round((bytes / 1024f) / 1024f, 2);
}
