/*
 * Converts between a raw grid of byte codes (.shbd) and a PNG in which each code becomes a run of
 * eight same-coloured pixels. Each converter first moves any existing output file to a timestamped
 * backup in C:\KEBackups, then writes the new file. GetPixelColor and GetPixelCode map a code to
 * an ARGB value and back.
 */
using System.IO;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SHBD
{
    public class SHBDFile
    {
        public static void ConvertToPNG(string LoadPath)
        {
            // TrimEnd strips any trailing s, h, b and d characters rather than a suffix, so
            // "map.shbd" becomes "map." and then "map.png", because the dot stops the trimming.
            if (File.Exists(LoadPath.TrimEnd("shbd".ToCharArray()) + "png"))
                File.Move(LoadPath.TrimEnd("shbd".ToCharArray()) + "png", @"C:\KEBackups\" + System.IO.Path.GetFileNameWithoutExtension(LoadPath.TrimEnd("shbd".ToCharArray()) + "png") + DateTime.Now.ToString("dd-MM-yyyy.hh-mm-ss-fff") + ".png");
            Bitmap OutImage;
            using (BinaryReader READER = new BinaryReader(File.Open(LoadPath, FileMode.Open, FileAccess.Read)))
            {
                // The header is two 32-bit values: bytes per row, then the row count.
                uint Width = READER.ReadUInt32();
                uint Height = READER.ReadUInt32();

                OutImage = new Bitmap((int)Width * 8, (int)Height);

                // Rows are stored bottom-up, so the first row read fills the last image row.
                for (int Y = (int)Height - 1; Y >= 0; Y--)
                    for (int X = 0; X < Width; X++)
                    {
                        byte PIXEL = READER.ReadByte();

                        for (int OFFSET = 0; OFFSET < 8; OFFSET++)
                            OutImage.SetPixel(X * 8 + OFFSET, Y, GetPixelColor(PIXEL));
                    }
            }

            using (FileStream fs = (File.Create(LoadPath.TrimEnd("shbd".ToCharArray()) + "png")))
                OutImage.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
        }
        private static Color GetPixelColor(byte Code)
        {
            // Code k becomes 0x808080 times k, which stays below int.MaxValue even at 255; codes
            // from 175 up are negated, so 200 gives -1,684,300,800.
            return (Code >= 175) ? Color.FromArgb(0x808080 * Code * -1) : Color.FromArgb(0x808080 * Code);
        }
        public static void ConvertToSHBD(string LoadPath)
        {
            if (File.Exists(LoadPath.TrimEnd("png".ToCharArray()) + "shbd"))
                File.Move(LoadPath.TrimEnd("png".ToCharArray()) + "shbd", @"C:\KEBackups\" + System.IO.Path.GetFileNameWithoutExtension(LoadPath.TrimEnd("png".ToCharArray()) + "shbd") + DateTime.Now.ToString("dd-MM-yyyy.hh-mm-ss-fff") + ".shbd");

            using (Bitmap img = new Bitmap(LoadPath))
            using (BinaryWriter WRITER = new BinaryWriter(File.Create(LoadPath.TrimEnd("png".ToCharArray()) + "shbd")))
            {
                // The inverse of ConvertToPNG: each 8-pixel run gives back one byte.
                uint Width = (uint)img.Width / 8;
                uint Height = (uint)img.Height;
                // Width is integer-divided by 8, so any leftover columns are dropped.
                WRITER.Write(Width);
                WRITER.Write(Height);

                // This uses the same bottom-up row order as ConvertToPNG, and only the first pixel
                // of each eight-pixel run is read.
                for (int Y = (int)Height - 1; Y >= 0; Y--)
                    for (int X = 0; X < Width; X++)
                        WRITER.Write((byte)GetPixelCode(img.GetPixel(X * 8, Y)));
            }
        }
        /// <summary>
        /// Draws srcRegion of the source into destRegion of destBitmap in place, scaling when the
        /// two rectangles differ in size.
        /// </summary>
        public static void CopyRegionIntoImage(Bitmap srcBitmap, Rectangle srcRegion, ref Bitmap destBitmap, Rectangle destRegion)
        {
            using (Graphics grD = Graphics.FromImage(destBitmap))
            {
                grD.DrawImage(srcBitmap, destRegion, srcRegion, GraphicsUnit.Pixel);
            }
        }
        public static Bitmap ResizeImage(Bitmap imgToResize, Size size)
        {
            try
            {
                Bitmap b = new Bitmap(size.Width, size.Height);
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(imgToResize, 0, 0, size.Width, size.Height);
                }
                return b;
            }
            catch
            {
                Console.WriteLine("Bitmap could not be resized");
                // On any failure the input bitmap itself is returned, so the result may not be a
                // new object.
                return imgToResize;
            }
        }
        private static int GetPixelCode(Color C)
        {
            // This is the inverse of GetPixelColor: a negative ARGB value is negated before
            // dividing, so -1,684,300,800 gives back 200.
            return (C.ToArgb() < 0) ? C.ToArgb() * -1 / 0x808080 : C.ToArgb() / 0x808080;
        }
    }
}
