using System.Management;


namespace Dalrarel.renbeRo.Tools
{
    class Tool
    {
    }
}
