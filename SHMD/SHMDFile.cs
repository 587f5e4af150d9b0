/*
 * Loads a line-based text scene description into public lists and fields, then writes it back out
 * in the same section order. The constructor only stores the path, and Read takes its sections in
 * a fixed sequence: a header line, three counted line sections, four single-line value rows, named
 * counted blocks up to an end marker, and then two light rows. Write emits that same sequence,
 * moves any existing target aside to a .bak file first, and then makes the written path the new
 * LoadPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SHMD
{
    public class SHMDFile
    {
        public string LoadPath;
        public string FileHeader;
        public List<string> Sky = new List<string>();
        public List<string> Water = new List<string>();
        public List<string> GroundObject = new List<string>();
        public List<string> GlobalLight = new List<string>();
        public List<string> Fog = new List<string>();
        public List<string> BackGroundColor = new List<string>();
        /// <summary>
        /// Keyed by the first word of each block header, so two blocks with the same name make Add
        /// throw during Read.
        /// </summary>
        public Dictionary<string, List<string>> Blocks = new Dictionary<string, List<string>>();

        public List<string> DirectionLightAmbient = new List<string>();
        public List<string> DirectionLightDiffuse = new List<string>();
        /// <summary>
        /// Holds only the second space-separated token of its line; any further tokens are dropped.
        /// </summary>
        public string Frustum;
        public SHMDFile(string LP)
        {
            LoadPath = LP;
        }
        public void Read()
        {
            using (StreamReader SR = new StreamReader(File.OpenRead(LoadPath)))
            {
                FileHeader = SR.ReadLine();
                // Count lines look like "Sky 2 ": index 1 of the split is the count, so "Sky 2 "
                // reads the next two lines verbatim into Sky.
                int SkyCount = Convert.ToInt32(SR.ReadLine().Split(' ')[1]);
                for (int i = 0; i < SkyCount; i++)
                {
                    Sky.Add(SR.ReadLine());
                }
                int WaterCount = Convert.ToInt32(SR.ReadLine().Split(' ')[1]);
                for (int i = 0; i < WaterCount; i++)
                {
                    Water.Add(SR.ReadLine());
                }
                int GroundObjectCount = Convert.ToInt32(SR.ReadLine().Split(' ')[1]);
                for (int i = 0; i < GroundObjectCount; i++)
                {
                    GroundObject.Add(SR.ReadLine());
                }
                // Value rows keep every token after the first, including empties: "GlobalLight 1 2
                // 3 " splits into five parts, so GlobalLight gets "1", "2", "3" and a trailing "".
                string[] GLTMP = SR.ReadLine().Split(' ');
                for (int i = 1; i < GLTMP.Length; i++)
                {
                    GlobalLight.Add(GLTMP[i]);
                }
                string[] FOGTMP = SR.ReadLine().Split(' ');
                for (int i = 1; i < FOGTMP.Length; i++)
                {
                    Fog.Add(FOGTMP[i]);
                }
                string[] BGCTMP = SR.ReadLine().Split(' ');
                for (int i = 1; i < BGCTMP.Length; i++)
                {
                    BackGroundColor.Add(BGCTMP[i]);
                }
                Frustum = SR.ReadLine().Split(' ')[1];
                string Line;
                // The marker line must be present, because at end of stream ReadLine returns null,
                // which never equals the marker, and the Split call below then throws.
                while ((Line = SR.ReadLine()) != "DataObjectLoadingEnd")
                {
                    List<string> Block = new List<string>();
                    string BlockName = Line.Split(' ')[0];
                    // A block header "Name N " consumes exactly N following lines, so a block's
                    // lines may themselves look like headers without ending it.
                    int BlockLineCount = Convert.ToInt32(Line.Split(' ')[1]);
                    for (int i = 0; i < BlockLineCount; i++)
                    {
                        Line = SR.ReadLine();
                        Block.Add(Line);
                    }
                    Blocks.Add(BlockName, Block);
                }
                string[] LTAMB = SR.ReadLine().Split(' ');
                for (int i = 1; i < LTAMB.Length; i++)
                {
                    DirectionLightAmbient.Add(LTAMB[i]);
                }
                string[] LTDIF = SR.ReadLine().Split(' ');
                for (int i = 1; i < LTDIF.Length; i++)
                {
                    DirectionLightDiffuse.Add(LTDIF[i]);
                }
            }
        }
        public void Write(string WritePath)
        {
            // The paths are compared only as strings, so two spellings of the same file take the
            // else branch, which backs it up in the same way.
            if (WritePath == LoadPath)
            {
                if (File.Exists(LoadPath))
                {
                    if (File.Exists(string.Format("{0}.bak", LoadPath)))
                    {
                        // The old backup is removed first because File.Move throws when its
                        // destination already exists.
                        File.Delete(string.Format("{0}.bak", LoadPath));
                    }
                    File.Move(LoadPath, string.Format("{0}.bak", LoadPath));
                }
            }
            else
            {
                if (File.Exists(WritePath))
                {
                    if (File.Exists(WritePath))
                    {
                        if (File.Exists(string.Format("{0}.bak", WritePath)))
                        {
                            File.Delete(string.Format("{0}.bak", WritePath));
                        }
                        File.Move(WritePath, string.Format("{0}.bak", WritePath));
                    }
                }
            }
            // File.Create makes a new empty file, so a write that throws partway leaves only the
            // .bak with the earlier content.
            using (StreamWriter TXT = new StreamWriter(File.Create(WritePath)))
            {
                TXT.WriteLine(FileHeader);
                TXT.WriteLine(string.Format("Sky {0} ", Sky.Count));
                foreach (string i in Sky)
                {
                    TXT.WriteLine(i);
                }
                TXT.WriteLine(string.Format("Water {0} ", Water.Count));
                foreach (string i in Water)
                {
                    TXT.WriteLine(i);
                }
                TXT.WriteLine(string.Format("GroundObject {0} ", GroundObject.Count));
                foreach (string i in GroundObject)
                {
                    TXT.WriteLine(i);
                }
                // Needs at least three GlobalLight values, four Fog values and three
                // BackGroundColor values, or the indexing throws; any values beyond those, such as
                // the trailing empty token from Read, are not written.
                TXT.WriteLine(string.Format("GlobalLight {0} {1} {2} ", GlobalLight[0], GlobalLight[1], GlobalLight[2]));
                TXT.WriteLine(string.Format("Fog {0} {1} {2} {3} ", Fog[0], Fog[1], Fog[2], Fog[3]));
                TXT.WriteLine(string.Format("BackGroundColor {0} {1} {2} ", BackGroundColor[0], BackGroundColor[1], BackGroundColor[2]));
                TXT.WriteLine(string.Format("Frustum {0} ", Frustum));
                foreach (string i in Blocks.Keys)
                {
                    // The count is taken from the list itself, so it always matches the lines
                    // written after it, which Read relies on to find the next header.
                    TXT.WriteLine(string.Format("{0} {1} ", i, Blocks[i].Count));
                    foreach (string j in Blocks[i])
                    {
                        TXT.WriteLine(j);
                    }
                }
                TXT.WriteLine("DataObjectLoadingEnd");
                TXT.WriteLine(string.Format("DirectionLightAmbient {0} {1} {2} ", DirectionLightAmbient[0], DirectionLightAmbient[1], DirectionLightAmbient[2]));
                TXT.WriteLine(string.Format("DirectionLightDiffuse {0} {1} {2} ", DirectionLightDiffuse[0], DirectionLightDiffuse[1], DirectionLightDiffuse[2]));
                TXT.Flush();
            }
            // Updated only after a successful write, so a later Write to this same path backs up
            // this output.
            LoadPath = WritePath;
        }
    }
}
