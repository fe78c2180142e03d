using System.IO;
using System.Linq;

namespace ZaltaTro
{
    /// <summary>
    /// The start of a publishing run.
    /// </summary>
    public static class Cyvatro
    {
        /// <summary>
        /// Publishes every file of the working folder whose name ends in ".xml" or is all digits
        /// and that was written at or after since, oldest first. Each is handed on by its bare
        /// name, as uploadFileAsync needs.
        /// </summary>
        public static async Task Submit(DateTime since)
        {
            var files = new DirectoryInfo(".").GetFiles()
                .Where(f => f.Name.EndsWith(".xml") || f.Name.All(char.IsDigit))
                .Where(f => f.LastWriteTime >= since)
                .OrderBy(f => f.LastWriteTime);

            foreach (FileInfo file in files)
            {
                await Zverejnovanie.Program.uploadFileAsync(file.Name);
            }
        }
    }
}
