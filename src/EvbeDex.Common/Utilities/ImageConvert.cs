using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace EvbeDex.Common.Utilities
{
    /// <summary>
    /// Image conversions for uploaded pictures (a site's or domain's favicon).
    /// </summary>
    public static class ImageConvert
    {
        /// <summary>
        /// Reads an image (any format System.Drawing reads) from input and writes it to output as
        /// a one-image .ico file of size x size pixels, PNG-encoded inside. With
        /// preserveAspectRatio the picture is scaled to fit and centred on a transparent square;
        /// otherwise it is stretched to the square. False when input is no readable image.
        /// </summary>
        public static bool ConvertToIcon(Stream input, Stream output, int size = 32, bool preserveAspectRatio = false)
        {
            if (input == null || output == null || size <= 0 || size > 256)
                return false;
            try
            {
                byte[] png;
                using (Image source = Image.FromStream(input))
                using (Bitmap square = new Bitmap(size, size, PixelFormat.Format32bppArgb))
                {
                    using (Graphics g = Graphics.FromImage(square))
                    {
                        g.Clear(Color.Transparent);
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        int width = size, height = size;
                        if (preserveAspectRatio && source.Width > 0 && source.Height > 0)
                        {
                            double scale = Math.Min((double)size / source.Width, (double)size / source.Height);
                            width = Math.Max(1, (int)Math.Round(source.Width * scale));
                            height = Math.Max(1, (int)Math.Round(source.Height * scale));
                        }
                        g.DrawImage(source, (size - width) / 2, (size - height) / 2, width, height);
                    }
                    using (MemoryStream ms = new MemoryStream())
                    {
                        square.Save(ms, ImageFormat.Png);
                        png = ms.ToArray();
                    }
                }

                BinaryWriter writer = new BinaryWriter(output);
                // ICONDIR: reserved, type 1 (icon), one image.
                writer.Write((short)0);
                writer.Write((short)1);
                writer.Write((short)1);
                // ICONDIRENTRY: width and height (0 means 256), no palette, reserved, 1 plane,
                // 32 bits a pixel, the image's length and its offset (6 + 16).
                writer.Write((byte)(size == 256 ? 0 : size));
                writer.Write((byte)(size == 256 ? 0 : size));
                writer.Write((byte)0);
                writer.Write((byte)0);
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(png.Length);
                writer.Write(22);
                writer.Write(png);
                writer.Flush();
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (OutOfMemoryException)
            {
                // GDI+ reports a file that is no image this way.
                return false;
            }
        }
    }
}
