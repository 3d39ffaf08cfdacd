/*
 * Short-backed flag set whose members combine bitwise.
 */
using System;

namespace ___codefort {        
    [Flags]
    public enum LoadFlags : short {
        None = 0,
        First = 1,
        Second = 2,
        Third = 16,
        Fourth = 32,
        Fifth = 4096
    }
}
