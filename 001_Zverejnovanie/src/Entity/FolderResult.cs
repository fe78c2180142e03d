using System.Collections.Generic;

namespace Zverejnovanie.Entity
{
    public class FolderResult
    {
        /// <summary>
        /// Stays null when the JSON has no list field.
        /// </summary>
        public List<Folder> list { get; set; }

    }

    /// <summary>
    /// One folder of FolderResult.list. Nothing reads a member of it, so it has none.
    /// </summary>
    public class Folder
    {
    }
}
