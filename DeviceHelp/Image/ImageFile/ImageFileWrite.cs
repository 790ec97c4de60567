/*
 * Collects the frames of a theme for one screen size and saves them as one file of consecutive
 * JPEG images. The first frame is the theme's preview, since picture decoders read the first image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace DeviceHelp.Image.ImageFile
{
    public class ImageFileWrite : IDisposable
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        private int frameCount;
        private readonly MemoryStream frames = new MemoryStream();

        /// <summary>
        /// bits is the colour depth the screen takes; the JPEG frames hold 24 bits.
        /// </summary>
        public ImageFileWrite(int width, int height, int bits)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Adds a frame, which must be exactly Width x Height.
        /// </summary>
        public void AddFrame(Bitmap frame)
        {
            if (frame.Width != Width || frame.Height != Height)
            {
                throw new ArgumentException("frame size " + frame.Width + "x" + frame.Height + " is not " + Width + "x" + Height);
            }
            lock (frames)
            {
                frame.Save(frames, ImageFormat.Jpeg);
                frameCount++;
            }
        }

        /// <summary>
        /// Writes the frames to path; false when there is no frame or the file cannot be written.
        /// </summary>
        public bool Save(string path)
        {
            try
            {
                lock (frames)
                {
                    if (frameCount == 0) return false;
                    File.WriteAllBytes(path, frames.ToArray());
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            frames.Dispose();
        }
    }
}
