/*
 * Plain settable record of one engine: ID, type, name, file name and a default flag, with no
 * checks.
 */
using ZalveRo.Engines;

namespace ZalveRo.Models
{
    internal class MGoEngine
    {
        public long EngineID { get; set; }

        public EngineType EngineType { get; set; }

        public string EngineName { get; set; }

        public string EngineFilename { get; set; }

        public bool IsDefaultEngine { get; set; }
    }
}
