/*
 * URL-encodes and decodes parameter strings with HttpUtility from Mono.System.Web.
 */
using Mono.System.Web;

namespace Dalrarel.Tools
{
    class ParamEncoder
    {
        static internal string Encode(string param)
        {
            return HttpUtility.UrlEncode(param);
        }

        static internal string Decode(string param)
        {
            return HttpUtility.UrlDecode(param);
        }
    }
}
