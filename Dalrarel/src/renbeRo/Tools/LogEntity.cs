/*
 * One log record holding module, type, text and optional detail, stamped with local time when
 * created; the stamp is read-only outside.
 */
using System;

namespace Dalrarel.renbeRo.Tools
{
    class LogEntity
    {
        internal LogEntity()
        {
            this.Time = DateTime.Now;
        }

        internal Module Module { get; set; }

        internal LogType Type { get; set; }

        internal DateTime Time { get; private set; }

        internal string Text { get; set; }

        internal string DetailInformation { get; set; }
    }
}
