/*
 * Keeps the process-wide list of Go engine executables found on disk, built once when the static
 * singleton is created. LoadEngines probes fixed folders and file names. AddEngine registers an
 * engine only if its file exists and its ID is new, so absent engines simply never appear. Each ID
 * is a family base constant plus an encoded version, which lets GetEngineByType rebuild an ID from
 * a family and a version.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ZalveRo.Common;
using ZalveRo.Models;

namespace ZalveRo.Engines
{
    class EngineManager
    {
        /// <summary>
        /// Bases are 100000 apart and the version is added to them, e.g. GNU Go 3.6 gets 1110000 +
        /// 360 = 1110360.
        /// </summary>
        private const int GNUGoEngineClass   = 1110000;
        private const int FuegoEngineClass   = 1210000;
        private const int AmiGoGtpEngineClass= 1310000;
        private const int OregoEngineClass   = 1410000;
        private const int OakfoamEngineClass = 1510000;
        private const int PachiEngineClass   = 1610000;

        /// <summary>
        /// The instance is built by the static initializer, so the disk probe runs once per
        /// process.
        /// </summary>
        private static EngineManager theEngineManager = new EngineManager();
        internal static EngineManager TheEngineManager
        {
            get { return EngineManager.theEngineManager; }
        }

        private List<MGoEngine> supportedEngines = new List<MGoEngine>();

        private EngineManager()
        {
            LoadEngines();
        }

        private void LoadEngines()
        {
            supportedEngines.Clear();
            var gnuFolder = FileFolderHelper.GetEngineFolder("gnugo");
            var gnuEngine = Path.Combine(gnuFolder,"gnugo34.exe");
            // Both GNU Go 3.6 and 3.8 are marked default, and GetEngine(-1) returns the first one
            // registered, so 3.8 is the default only when gnugo36.exe is missing.
            AddEngine(GNUGoEngineClass+340, EngineType.GNUGo, "GNUGO 3.4", gnuEngine);

            gnuEngine = Path.Combine(gnuFolder, "gnugo36.exe");
            AddEngine(GNUGoEngineClass + 360, EngineType.GNUGo, "GNUGO 3.6", gnuEngine,true);

            gnuEngine = Path.Combine(gnuFolder, "gnugo38.exe");
            AddEngine(GNUGoEngineClass + 380, EngineType.GNUGo, "GNUGO 3.8", gnuEngine, true);
			
            var fuego = Path.Combine(FileFolderHelper.GetEngineFolder("fuego04"),"fuego.exe");
            AddEngine(FuegoEngineClass + 40, EngineType.Fuego, "Fuego 0.4", fuego);

            fuego = Path.Combine(FileFolderHelper.GetEngineFolder("fuego041"), "fuego.exe");
            AddEngine(FuegoEngineClass + 41, EngineType.Fuego, "Fuego 0.4.1", fuego);

            fuego = Path.Combine(FileFolderHelper.GetEngineFolder("fuego10"),"fuego.exe");
            AddEngine(FuegoEngineClass + 100, EngineType.Fuego, "Fuego 1.0", fuego);

            fuego = Path.Combine(FileFolderHelper.GetEngineFolder("fuego11"), "fuego.exe");
            AddEngine(FuegoEngineClass + 110, EngineType.Fuego, "Fuego 1.1", fuego);

            fuego = Path.Combine(FileFolderHelper.GetEngineFolder("fuego113"), "fuego.exe");
            AddEngine(FuegoEngineClass + 113, EngineType.Fuego, "Fuego 1.1.3", fuego);

            fuego = Path.Combine(FileFolderHelper.GetEngineFolder("fuego20"),"fuego.exe");
            AddEngine(FuegoEngineClass + 200, EngineType.Fuego, "Fuego 2.0", fuego);

            var amigogtp = Path.Combine(FileFolderHelper.GetEngineFolder("amigogtp16"), "amigogtp.exe");
            AddEngine(AmiGoGtpEngineClass + 160, EngineType.AmiGoGtp, "AmiGoGtp 1.6",amigogtp);

            amigogtp = Path.Combine(FileFolderHelper.GetEngineFolder("amigogtp18"), "amigogtp.exe");
            AddEngine(AmiGoGtpEngineClass + 180, EngineType.AmiGoGtp, "AmiGoGtp 1.8", amigogtp);

            var oakfoam = Path.Combine(FileFolderHelper.GetEngineFolder("Oakfoam011"), "oakfoam.exe");
            // C# has no octal literals, so 011 is eleven and Oakfoam 0.1.1 gets 1510011.
            AddEngine(OakfoamEngineClass + 011, EngineType.Oakfoam, "Oakfoam 0.1.1", oakfoam);

            oakfoam = Path.Combine(FileFolderHelper.GetEngineFolder("Oakfoam012"), "oakfoam.exe");
            AddEngine(OakfoamEngineClass + 012, EngineType.Oakfoam, "Oakfoam 0.1.2", oakfoam);

            oakfoam = Path.Combine(FileFolderHelper.GetEngineFolder("Oakfoam013"), "oakfoam.exe");
            AddEngine(OakfoamEngineClass + 013, EngineType.Oakfoam, "Oakfoam 0.1.3", oakfoam);
        }

        /// <summary>
        /// Returns false when the ID is already registered or the file does not exist, so the first
        /// registration of an ID wins.
        /// </summary>
        private bool AddEngine(long engineID, EngineType eType, string EngineName, string filename, bool isDefault = false)
        {
            if (GetEngine(engineID) == null)
            {
                if (File.Exists(filename))
                {
                    supportedEngines.Add(new MGoEngine
                    {
                        EngineID = engineID,
                        EngineType = eType,
                        EngineName = EngineName,
                        EngineFilename = filename,
                        IsDefaultEngine = isDefault,
                    });
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Checks the engine.
        /// </summary>
        /// <param name="engineId">The engine identifier.</param>
        /// <returns>If engineID not exist, return false</returns>
        internal bool CheckEngine(long engineId)
        {
            return GetEngine(engineId) != null;
        }

        /// <summary>
        /// Unknown IDs fall back to the default engine, which is still null when no default engine
        /// file was found.
        /// </summary>
        internal MGoEngine GetEngineAnyway(long engineId = -1)
        {
            var engine = GetEngine(engineId);
            if (engine == null)
            {
                return GetEngine(-1);
            }
            return engine;
        }

        /// <summary>
        /// Gets the engine.
        /// </summary>
        /// <param name="engineID">The engine unique identifier.</param>
        /// <returns></returns>
        internal MGoEngine GetEngine(long engineID = -1)
        {
            // A negative ID selects the first engine flagged default.
            if (engineID < 0) return supportedEngines.FirstOrDefault(e=>e.IsDefaultEngine);
            return supportedEngines.FirstOrDefault(s => s.EngineID == engineID);
        }

        internal MGoEngine GetEngineByType(EngineType engineType, int version = -1)
        {
            if (version < 0)
            {
                // Without a version, the family's last registered entry is returned. LoadEngines
                // adds versions in ascending order, so this is the newest one present, e.g. Fuego
                // 2.0.
                return supportedEngines.Where(e => e.EngineType == engineType).LastOrDefault();
            }

            // A given version must use LoadEngines' encoding, e.g. 380 for GNU Go 3.8 or 113 for
            // Fuego 1.1.3. LoadEngines registers no Orego or Pachi entries, so those cases return
            // null.
            switch (engineType)
            {
                case EngineType.GNUGo:   return GetEngine(GNUGoEngineClass + version);
                case EngineType.Fuego:   return GetEngine(FuegoEngineClass + version);
                case EngineType.AmiGoGtp:return GetEngine(AmiGoGtpEngineClass + version);
                case EngineType.Orego:   return GetEngine(OregoEngineClass + version);
                case EngineType.Oakfoam: return GetEngine(OakfoamEngineClass + version);
                case EngineType.Pachi:   return GetEngine(PachiEngineClass + version);
                default: return null;
            }
        }
    }
}
