/*
 * Extracts every archive entry under a target folder, keeping the archive's folder structure and
 * overwriting existing files.
 */
using System.IO;
using System.IO.Compression;

namespace App.Helpers
{
    public static class ZipHelper
    {
        public static void UnzipPackages(string zipPath, string folder)
        {
            using (var archive = ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(folder, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Directory entries such as 'lib/' have an empty Name, so only their folder is
                    // created.
                    if (!string.IsNullOrEmpty(entry.Name))
                    {
                        entry.ExtractToFile(path, true);
                    }
                }
            }
        }
    }
}
