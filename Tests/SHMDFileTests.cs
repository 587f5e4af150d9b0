/*
 * Xunit tests for SHMDFile that parse a fixed sample map text, then write it back. Each test
 * instance gets a fresh temp folder, which Dispose removes. ReadSample writes TEXT to disk and
 * returns the map after Read. One test checks every parsed section, and the other checks that
 * Write reproduces TEXT and keeps a .bak of the target it overwrites.
 */
using System;
using System.IO;
using System.Linq;
using SHMD;
using Xunit;

namespace Tests
{
    public class SHMDFileTests : IDisposable
    {
        private readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// A number after a section name counts the lines that follow it, so "Sky 2" owns two paths
        /// and "GroundObject 0" owns none. The trailing spaces and the final empty element, which
        /// ends the text with a newline, must survive Write exactly.
        /// </summary>
        private readonly string TEXT = string.Join(Environment.NewLine,
            "SHMD_HEADER", "Sky 2 ", "sky/a.nif", "sky/b.nif", "Water 1 ", "water.nif 0 0 0", "GroundObject 0 ",
            "GlobalLight 0.5 0.6 0.7 ", "Fog 100 2000 0.3 0.4 ", "BackGroundColor 10 20 30 ", "Frustum 5000 ",
            "Tree 2 ", "tree1 1 2 3", "tree2 4 5 6", "Alpha 1 ", "alpha x", "DataObjectLoadingEnd",
            "DirectionLightAmbient 0.1 0.2 0.3 ", "DirectionLightDiffuse 0.7 0.8 0.9 ", "");

        public SHMDFileTests()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        private SHMDFile ReadSample()
        {
            string PATH = Path.Combine(Folder, "map.shmd");
            File.WriteAllText(PATH, TEXT);
            SHMDFile MAP = new SHMDFile(PATH);
            MAP.Read();
            return MAP;
        }

        [Fact]
        public void Read_FillsEverySection()
        {
            SHMDFile MAP = ReadSample();

            Assert.Equal("SHMD_HEADER", MAP.FileHeader);
            Assert.Equal(new[] { "sky/a.nif", "sky/b.nif" }, MAP.Sky);
            Assert.Equal(new[] { "water.nif 0 0 0" }, MAP.Water);
            Assert.Empty(MAP.GroundObject);
            // Take limits each comparison to the leading values the sample supplies.
            Assert.Equal(new[] { "0.5", "0.6", "0.7" }, MAP.GlobalLight.Take(3));
            Assert.Equal(new[] { "100", "2000", "0.3", "0.4" }, MAP.Fog.Take(4));
            Assert.Equal(new[] { "10", "20", "30" }, MAP.BackGroundColor.Take(3));
            Assert.Equal("5000", MAP.Frustum);
            Assert.Equal(new[] { "0.1", "0.2", "0.3" }, MAP.DirectionLightAmbient.Take(3));
            Assert.Equal(new[] { "0.7", "0.8", "0.9" }, MAP.DirectionLightDiffuse.Take(3));
            // Block names keep their lines and the order they came in.
            Assert.Equal(new[] { "Tree", "Alpha" }, MAP.Blocks.Keys);
            Assert.Equal(new[] { "tree1 1 2 3", "tree2 4 5 6" }, MAP.Blocks["Tree"]);
            Assert.Equal(new[] { "alpha x" }, MAP.Blocks["Alpha"]);
        }

        [Fact]
        public void Write_GivesTheSameTextKeepsTheOldTargetAsBakAndMovesLoadPath()
        {
            SHMDFile MAP = ReadSample();
            string PATH = MAP.LoadPath;
            // This stale backup must be replaced by the file's contents from just before the
            // write.
            File.WriteAllText(PATH + ".bak", "older backup");
            MAP.Write(PATH);
            // TEXT must come back byte-for-byte, trailing spaces and final newline included.
            Assert.Equal(TEXT, File.ReadAllText(PATH));
            Assert.Equal(TEXT, File.ReadAllText(PATH + ".bak"));

            string OTHER = Path.Combine(Folder, "other.shmd");
            File.WriteAllText(OTHER, "other");
            // Writing to another path backs up that target's own old contents, and LoadPath then
            // follows the new path.
            MAP.Write(OTHER);
            Assert.Equal(TEXT, File.ReadAllText(OTHER));
            Assert.Equal("other", File.ReadAllText(OTHER + ".bak"));
            Assert.Equal(OTHER, MAP.LoadPath);
        }
    }
}
