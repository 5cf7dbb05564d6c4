// Small replacement of the maker's shared library XECEEL2Shared: its paths.
using System;
using System.IO;

namespace XECEEL2Shared.Support.Paths
{
    /// <summary>
    /// Folders of the running program.
    /// </summary>
    public static class Xeceel2Paths
    {
        /// <summary>The folder of the importer plug-ins: Importers under the program's base directory.</summary>
        public static string ImportEngineImportersFolder => Path.Combine(AppContext.BaseDirectory, "Importers");
    }
}
