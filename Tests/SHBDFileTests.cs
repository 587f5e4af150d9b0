/*
 * Xunit tests for SHBDFile's PNG export, the round trip back to SHBD, and its two image helpers.
 * Xunit builds a new instance for each test, so every test gets its own temp folder, which also
 * serves as the current directory. Dispose restores the directory and deletes the folder.
 * WriteSHBD lays down the binary form the tests assume: width, then height, then raw codes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using SHBD;
using Xunit;

namespace Tests
{
    // Backups land in the working directory under Mono, so each test works in a folder of its own.
    public class SHBDFileTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the directory
        /// before it is changed.
        /// </summary>
        private readonly string OldDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// The GUID name keeps tests from seeing each other's maps or backups.
        /// </summary>
        private readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SHBDFileTests()
        {
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = OldDirectory;
            // The old directory is restored first, so the folder is no longer current when it is
            // deleted recursively along with any backups.
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// BinaryWriter writes each uint as 4 little-endian bytes, and Write(byte[]) adds no length
        /// prefix, so the codes begin at byte 8.
        /// </summary>
        private string WriteSHBD(uint Width, uint Height, byte[] Data)
        {
            string PATH = Path.Combine(Folder, "map.shbd");
            using (BinaryWriter WRITER = new BinaryWriter(File.Create(PATH)))
            {
                WRITER.Write(Width);
                WRITER.Write(Height);
                WRITER.Write(Data);
            }
            return PATH;
        }

        [Fact]
        public void ConvertToPNG_WritesEightPixelRunsBottomUpAndBacksUpTheOldPNG()
        {
            string PNG = Path.Combine(Folder, "map.png");
            File.WriteAllText(PNG, "old");
            // Each code is expected to become 8 pixels, so width 2 gives a 16-pixel-wide image.
            SHBDFile.ConvertToPNG(WriteSHBD(2, 2, new byte[] { 174, 175, 1, 255 }));

            // The PNG already there must be kept as exactly one backup with its old contents.
            Assert.Equal("old", File.ReadAllText(Directory.GetFiles(Folder, @"C:\KEBackups\map*.png").Single()));
            using (Bitmap IMG = new Bitmap(PNG))
            {
                Assert.Equal(new Size(16, 2), IMG.Size);
                // The first row of the file is the last row of the image; codes from 175 are negated.
                for (int X = 0; X < 8; X++)
                {
                    // The expected ARGB is the code times 0x808080. For example, 255 gives
                    // -2147483520 once negated, which still fits in an int.
                    Assert.Equal(0x808080 * 174, IMG.GetPixel(X, 1).ToArgb());
                    Assert.Equal(-0x808080 * 175, IMG.GetPixel(X + 8, 1).ToArgb());
                    Assert.Equal(0x808080 * 1, IMG.GetPixel(X, 0).ToArgb());
                    Assert.Equal(-0x808080 * 255, IMG.GetPixel(X + 8, 0).ToArgb());
                }
            }
        }

        [Fact]
        public void ConvertToSHBD_GivesBackEveryCodeAndBacksUpTheOldSHBD()
        {
            // A 16×16 map holds all 256 byte values exactly once.
            byte[] CODES = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            string SHBD = WriteSHBD(16, 16, CODES);
            byte[] ORIGINAL = File.ReadAllBytes(SHBD);

            SHBDFile.ConvertToPNG(SHBD);
            SHBDFile.ConvertToSHBD(Path.Combine(Folder, "map.png"));

            // The import must reproduce every byte, header included.
            Assert.Equal(ORIGINAL, File.ReadAllBytes(SHBD));
            // The backup is taken of the SHBD that the import replaced, and that file still holds
            // the original bytes.
            Assert.Equal(ORIGINAL, File.ReadAllBytes(Directory.GetFiles(Folder, @"C:\KEBackups\map*.shbd").Single()));
        }

        [Fact]
        public void ResizeImage_DrawsAtTheNewSizeOrReturnsTheInputWhenItCannot()
        {
            Bitmap IMG = new Bitmap(4, 4);
            // A 4×4 image stretched to 2×6 shows that aspect ratio is not preserved.
            Assert.Equal(new Size(2, 6), SHBDFile.ResizeImage(IMG, new Size(2, 6)).Size);
            // Nothing can be drawn at zero size, so the very same instance is expected back.
            Assert.Same(IMG, SHBDFile.ResizeImage(IMG, new Size(0, 0)));
        }

        [Fact]
        public void CopyRegionIntoImage_ScalesTheSourceRegionIntoTheDestinationRegion()
        {
            Bitmap SRC = new Bitmap(4, 4);
            using (Graphics G = Graphics.FromImage(SRC))
                G.Clear(Color.Red);
            Bitmap DEST = new Bitmap(8, 8);
            using (Graphics G = Graphics.FromImage(DEST))
                G.Clear(Color.White);

            // The 2×2 red corner is scaled into the 6×6 area from (2,2) to (7,7). DEST goes by
            // ref.
            SHBDFile.CopyRegionIntoImage(SRC, new Rectangle(0, 0, 2, 2), ref DEST, new Rectangle(2, 2, 6, 6));

            // (5,5) lies inside the target area, while (1,1) lies outside it and stays white.
            Assert.Equal(Color.Red.ToArgb(), DEST.GetPixel(5, 5).ToArgb());
            Assert.Equal(Color.White.ToArgb(), DEST.GetPixel(1, 1).ToArgb());
        }
    }
}
