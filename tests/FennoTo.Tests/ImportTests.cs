/*
 * Fills a temporary folder and its subfolder with files, one of a kind no pattern names, and
 * checks Utils.GetFiles' result as paths relative to that folder.
 */
using System;
using System.IO;
using FennoTo.Classes;
using Xunit;

namespace FennoTo.Tests
{
    // The file collection that import from a folder and from the phone's transfer folder rest on.
    public class ImportTests
    {
        [Fact]
        public void GetFilesCollectsEveryPatternFromAllSubfoldersSorted()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            try
            {
                foreach (var name in new[] { "b.png", "a.jpg", "sub/c.jpeg", "sub/d.bmp", "e.txt" })
                    File.WriteAllText(Path.Combine(dir, name), "");

                // The patterns are separated by spaces, and e.txt matches none of them.
                string[] files = Utils.GetFiles(dir, "*.jpeg *.jpg *.png *.bmp");

                // Substring drops the folder and its separator; the root's files sort before
                // sub's.
                Assert.Equal(new[] { "a.jpg", "b.png", Path.Combine("sub", "c.jpeg"), Path.Combine("sub", "d.bmp") },
                    Array.ConvertAll(files, f => f.Substring(dir.Length + 1)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
