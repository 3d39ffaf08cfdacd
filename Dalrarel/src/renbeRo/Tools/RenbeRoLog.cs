/*
 * In-memory log buffer. Every Log overload funnels into Log(LogEntity), which enqueues under a
 * lock, and a consumer drains entries oldest-first through Fetch under the same lock, so any
 * thread may log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalrarel.renbeRo.Tools
{
    class RenbeRoLog
    {
        /// <summary>
        /// The queue also serves as the lock object for both enqueue and dequeue.
        /// </summary>
        private static Queue<LogEntity> logs = new Queue<LogEntity>();

        internal static void Log(LogEntity item)
        {
            lock (logs)
            {
                // Once more than 1000 unread entries pile up, the whole backlog is dropped rather
                // than just the oldest, so the queue never exceeds 1001 entries.
                if (logs.Count > 1000)
                    logs.Clear();

                logs.Enqueue(item);
            }
        }

        /// <summary>
        /// Plain messages and exceptions without a module default to System and Error.
        /// </summary>
        internal static void Log(string message)
        {
            Log(new LogEntity() { 
                Module = Module.System,
                Type = LogType.Error,
                Text = message
            });
        }

        internal static void Log(Exception exception)
        {
            Log(new LogEntity()
            {
                Module = Module.System,
                Type = LogType.Error,
                Text = exception.Message,
                DetailInformation = exception.StackTrace
            });
        }

        internal static void Log(Module module, LogType type, Exception exception)
        {
            Log(new LogEntity
            {
                Module = module,
                Type = type,
                Text = exception.Message,
                DetailInformation = exception.StackTrace
            });
        }

        internal static void Log(Module module, LogType type, string text)
        {
            Log(new LogEntity
            {
                Module = module,
                Type = type,
                Text = text
            });
        }

        internal static void Log(Module module, LogType type, string text, string detail)
        {
            Log(new LogEntity
            {
                Module = module,
                Type = type,
                Text = text,
                DetailInformation = detail
            });
        }

        /// <summary>
        /// Calls are removed at compile time unless DEBUG is defined, so their argument expressions
        /// are not evaluated either.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void Debug(string message)
        {
            Log(Module.System, LogType.Debug, message);
        }

        /// <summary>
        /// Returns null when nothing is queued, so callers poll until null.
        /// </summary>
        internal static LogEntity Fetch()
        {
            lock (logs)
            {
                if (logs.Count > 0)
                    return logs.Dequeue();

                return null;
            }
        }
    }
}
