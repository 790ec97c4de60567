/*
 * Turns frames of the loaded picture, GIF or video into theme frames. The static fields hold what
 * UploadThem's InitCapureInfo prepares: the crop rect of each screen in source pixels and the
 * writer of each screen, index for index. Video frames wait in a thread-safe queue for the capture
 * thread. An instance keeps its own copy of the bitmap it is given; Start draws each crop rect of
 * it, scaled, into a frame for the matching writer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using DeviceHelp.Image.ImageFile;

namespace ValvoLio.MyClass
{
    public class CaptrueImageHelp : IDisposable
    {
        /// <summary>
        /// The shown image in source pixels, offset by where it is shown on the canvas.
        /// </summary>
        public static RectangleF imageRect;
        /// <summary>
        /// The capture area's size in source pixels.
        /// </summary>
        public static SizeF CanvasSize;
        public static RectangleF[] capureRects;
        public static ImageFileWrite[] imageFileWrites;

        /// <summary>
        /// 队列上限: past this many unprocessed frames IsAdd turns false.
        /// </summary>
        public const int MaxQueue = 50;
        private static readonly Queue<CaptrueImageHelp> queue = new Queue<CaptrueImageHelp>();

        /// <summary>
        /// False once the queue is full or no writers are set.
        /// </summary>
        public static bool IsAdd
        {
            get
            {
                lock (queue)
                {
                    return imageFileWrites != null && queue.Count < MaxQueue;
                }
            }
        }

        public static void Add(CaptrueImageHelp help)
        {
            lock (queue)
            {
                queue.Enqueue(help);
            }
        }

        /// <summary>
        /// The oldest queued frame, or null when none waits.
        /// </summary>
        public static CaptrueImageHelp GetNext()
        {
            lock (queue)
            {
                return queue.Count > 0 ? queue.Dequeue() : null;
            }
        }

        /// <summary>
        /// Drops the queued frames, the writers and the crop rects. The writers are left to the
        /// garbage collector, as the capture thread may still be finishing a frame for them.
        /// </summary>
        public static void Clear()
        {
            lock (queue)
            {
                while (queue.Count > 0)
                {
                    queue.Dequeue().Dispose();
                }
                imageFileWrites = null;
                capureRects = null;
            }
        }

        private Bitmap bitmap;

        public CaptrueImageHelp(Bitmap source)
        {
            bitmap = source == null ? null : new Bitmap(source);
        }

        /// <summary>
        /// Adds one frame to every writer; nothing without a bitmap, rects or writers.
        /// </summary>
        public void Start()
        {
            var rects = capureRects;
            var writers = imageFileWrites;
            if (bitmap == null || rects == null || writers == null) return;
            for (int i = 0; i < writers.Length && i < rects.Length; i++)
            {
                using (var frame = new Bitmap(writers[i].Width, writers[i].Height, PixelFormat.Format24bppRgb))
                {
                    using (var g = Graphics.FromImage(frame))
                    {
                        g.Clear(Color.Black);
                        g.DrawImage(bitmap, new RectangleF(0, 0, frame.Width, frame.Height), rects[i], GraphicsUnit.Pixel);
                    }
                    writers[i].AddFrame(frame);
                }
            }
        }

        public void Dispose()
        {
            bitmap?.Dispose();
            bitmap = null;
        }
    }
}
