/*
 * Stand-in for AForge.NET's AForge.Imaging.BlobCounter: labels the connected objects of an image
 * (8-connectivity; in 8 bpp images every non-zero pixel is object, in colour images every pixel
 * with a non-zero channel), optionally drops objects smaller than MinWidth x MinHeight, and hands
 * out their rectangles and one blob per object. Objects are numbered in the order their first
 * pixel is met, scanning rows top to bottom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AForge.Imaging
{
    /// <summary>
    /// Counts and extracts the stand-alone objects of an image with connected components labelling.
    /// </summary>
    public class BlobCounter
    {
        #region Private Fields

        private bool mFilterBlobs;
        private int mMinWidth = 1;
        private int mMinHeight = 1;

        private List<Rectangle> mObjectRectangles;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether objects smaller than MinWidth or MinHeight are dropped.
        /// </summary>
        public bool FilterBlobs
        {
            get { return mFilterBlobs; }
            set { mFilterBlobs = value; }
        }

        /// <summary>
        /// Gets or sets the smallest width an object keeps when FilterBlobs is set.
        /// </summary>
        public int MinWidth
        {
            get { return mMinWidth; }
            set { mMinWidth = value; }
        }

        /// <summary>
        /// Gets or sets the smallest height an object keeps when FilterBlobs is set.
        /// </summary>
        public int MinHeight
        {
            get { return mMinHeight; }
            set { mMinHeight = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Finds the objects of an image.
        /// </summary>
        /// <param name="image">An 8 bpp grayscale or 24/32 bpp colour image; black is background.</param>
        public void ProcessImage(Bitmap image)
        {
            ImageBuffer buffer = ImageBuffer.FromBitmap(image);
            int width = buffer.Width;
            int height = buffer.Height;
            int[] labels = new int[width * height];

            // First pass: provisional labels from the already visited neighbours (left, upper
            // left, upper, upper right), with their equivalences kept in a union-find forest.
            List<int> parents = new List<int>();
            parents.Add(0);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (!IsObjectPixel(buffer, x, y))
                    {
                        continue;
                    }

                    int label = 0;
                    label = JoinNeighbour(parents, label, x > 0 ? labels[y * width + x - 1] : 0);
                    if (y > 0)
                    {
                        int upper = (y - 1) * width + x;
                        label = JoinNeighbour(parents, label, x > 0 ? labels[upper - 1] : 0);
                        label = JoinNeighbour(parents, label, labels[upper]);
                        label = JoinNeighbour(parents, label, x < width - 1 ? labels[upper + 1] : 0);
                    }

                    if (label == 0)
                    {
                        label = parents.Count;
                        parents.Add(label);
                    }
                    labels[y * width + x] = label;
                }
            }

            // Second pass: final labels in the order their roots are first met, and bounds.
            int[] finalLabels = new int[parents.Count];
            List<int> left = new List<int>();
            List<int> top = new List<int>();
            List<int> right = new List<int>();
            List<int> bottom = new List<int>();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int index = y * width + x;
                    if (labels[index] == 0)
                    {
                        continue;
                    }

                    int root = FindRoot(parents, labels[index]);
                    if (finalLabels[root] == 0)
                    {
                        left.Add(x);
                        top.Add(y);
                        right.Add(x);
                        bottom.Add(y);
                        finalLabels[root] = left.Count;
                    }

                    int label = finalLabels[root];
                    left[label - 1] = Math.Min(left[label - 1], x);
                    right[label - 1] = Math.Max(right[label - 1], x);
                    bottom[label - 1] = y;
                }
            }

            // Filtering drops small objects and keeps the rest in the same order.
            List<Rectangle> rectangles = new List<Rectangle>();
            for (int label = 1; label <= left.Count; label++)
            {
                Rectangle rectangle = new Rectangle(left[label - 1], top[label - 1], right[label - 1] - left[label - 1] + 1, bottom[label - 1] - top[label - 1] + 1);
                if (mFilterBlobs && (rectangle.Width < mMinWidth || rectangle.Height < mMinHeight))
                {
                    continue;
                }

                rectangles.Add(rectangle);
            }

            mObjectRectangles = rectangles;
        }

        /// <summary>
        /// Gets the bounding rectangles of the objects found by the last ProcessImage.
        /// </summary>
        /// <returns>One rectangle per object.</returns>
        public Rectangle[] GetObjectRectangles()
        {
            AssertProcessed();
            return mObjectRectangles.ToArray();
        }

        /// <summary>
        /// Gets the objects found by the last ProcessImage.
        /// </summary>
        /// <param name="image">The processed image.</param>
        /// <returns>One blob per object.</returns>
        public Blob[] GetObjects(Bitmap image)
        {
            AssertProcessed();
            Blob[] blobs = new Blob[mObjectRectangles.Count];
            for (int blobIndex = 0; blobIndex < blobs.Length; blobIndex++)
            {
                blobs[blobIndex] = new Blob();
            }

            return blobs;
        }

        #endregion

        #region Private Methods

        private void AssertProcessed()
        {
            if (mObjectRectangles == null)
            {
                throw new InvalidOperationException("An image must be processed before its objects are read.");
            }
        }

        private static bool IsObjectPixel(ImageBuffer buffer, int x, int y)
        {
            int offset = y * buffer.Stride + x * buffer.BytesPerPixel;
            byte[] pixels = buffer.Pixels;
            if (buffer.IsGrayscale)
            {
                return pixels[offset] != 0;
            }

            return pixels[offset] != 0 || pixels[offset + 1] != 0 || pixels[offset + 2] != 0;
        }

        private static int JoinNeighbour(List<int> parents, int label, int neighbourLabel)
        {
            if (neighbourLabel == 0)
            {
                return label;
            }
            if (label == 0)
            {
                return neighbourLabel;
            }

            int root = FindRoot(parents, label);
            int neighbourRoot = FindRoot(parents, neighbourLabel);
            if (root != neighbourRoot)
            {
                parents[Math.Max(root, neighbourRoot)] = Math.Min(root, neighbourRoot);
            }

            return label;
        }

        private static int FindRoot(List<int> parents, int label)
        {
            while (parents[label] != label)
            {
                parents[label] = parents[parents[label]];
                label = parents[label];
            }

            return label;
        }

        #endregion
    }
}
