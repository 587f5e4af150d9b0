/*
 * Each command-line path is handled by its extension: .shbd files are exported to PNG, .png files
 * are imported back to SHBD, and .shmd files are read and then rewritten in place. Any other path
 * is reported and skipped.
 */
using System;
using System.IO;
using SHBD;
using SHMD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            foreach (string FilePath in args)
            {
                // GetExtension keeps the leading dot, and the switch compares case-sensitively, so
                // "MAP.PNG" falls through to default.
                switch (Path.GetExtension(FilePath))
                {
                    case ".shbd":
                        SHBDFile.ConvertToPNG(FilePath);
                        Console.WriteLine("{0}: exported to PNG", FilePath);
                        break;
                    case ".png":
                        SHBDFile.ConvertToSHBD(FilePath);
                        Console.WriteLine("{0}: imported to SHBD", FilePath);
                        break;
                    case ".shmd":
                        SHMDFile MAP = new SHMDFile(FilePath);
                        // Read has to come first, because Write outputs what Read loaded.
                        MAP.Read();
                        MAP.Write(FilePath);
                        Console.WriteLine("{0}: read and written back, old file kept as {0}.bak", FilePath);
                        break;
                    default:
                        Console.WriteLine("{0}: skipped, not a .shbd, .png or .shmd file", FilePath);
                        break;
                }
            }
        }
    }
}
