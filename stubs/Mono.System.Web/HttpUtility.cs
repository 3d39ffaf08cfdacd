// Stand-in for Mono.System.Web.HttpUtility (the Mono port of System.Web's HttpUtility):
// the calls renbeRo makes, handed on to the framework's System.Web.HttpUtility.
namespace Mono.System.Web
{
    public static class HttpUtility
    {
        public static string UrlEncode(string str)
        {
            return global::System.Web.HttpUtility.UrlEncode(str);
        }

        public static string UrlDecode(string str)
        {
            return global::System.Web.HttpUtility.UrlDecode(str);
        }
    }
}
