/*
 * Declares an empty Tool class with no members.
 */
namespace Dalrarel.renbeRo.Tools
{
    class Tool
    {
    }
}
