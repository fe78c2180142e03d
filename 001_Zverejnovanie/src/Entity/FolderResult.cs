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
}
