/*
 * Stand-in for AForge.NET's AForge.Imaging.Blob: one object found by the BlobCounter. FtirSurface
 * keeps the blobs of a frame but reads nothing of them, so the stand-in carries nothing.
 */

namespace AForge.Imaging
{
    /// <summary>
    /// An object (connected group of non-background pixels) found in an image.
    /// </summary>
    public class Blob
    {
    }
}
