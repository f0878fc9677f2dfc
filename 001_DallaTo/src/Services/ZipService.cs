using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DallaTo.Services
{
    /// <summary>
    /// Unzips a downloaded HTML ad.
    /// </summary>
    public class ZipService
    {
        /// <summary>
        /// Extracts zipPath into targetDir and answers the path of its HTML page relative to targetDir (index.html first), or null.
        /// </summary>
        public Task<string> UnzipFileAsync(string zipPath, string targetDir)
        {
            return Task.Run(() =>
            {
                // Any extraction or search failure answers null, the same as finding no page.
                try
                {
                    new FastZip().ExtractZip(zipPath, targetDir, null);
                    // The shallowest page wins, and at equal depth a file named index in any case
                    // comes first. E.g. a/index.html beats a/b/index.html and a/page.htm.
                    var page = Directory.GetFiles(targetDir, "*.htm*", SearchOption.AllDirectories)
                        .OrderBy(f => f.Count(c => c == Path.DirectorySeparatorChar)).ThenBy(f => Path.GetFileNameWithoutExtension(f).ToLowerInvariant() == "index" ? 0 : 1).FirstOrDefault();
                    // The answer always uses '/' separators, whatever the platform.
                    return page == null ? null : Path.GetRelativePath(targetDir, page).Replace('\\', '/');
                }
                catch
                {
                }
                return null;
            });
        }
    }
}
