/*
 * Builds engine paths under the folder that GT.ApplicationFolder reports: EngineRootFolder appends
 * the engines subfolder, and GetEngineFolder appends an optional subfolder to that root, returning
 * the root itself for a null or empty name.
 */
using Dalrarel.Tools;
using System.IO;

namespace ZalveRo.Common
{
    class FileFolderHelper
    {
        static internal string ApplicationFolder
        {
            get { return GT.ApplicationFolder; }
        }

        static internal string EngineRootFolder
        {
            get { return Path.Combine(ApplicationFolder, Constants.ENGINE_FOLDER); }
        }

        static internal string GetEngineFolder(string engineSubFolder = null)
        {
            if (string.IsNullOrEmpty(engineSubFolder))
                return EngineRootFolder;
            else
                return Path.Combine(EngineRootFolder, engineSubFolder);
        }
    }
}
