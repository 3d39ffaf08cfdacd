namespace SolviZa.ServiceCore
{
    /// <summary>
    /// Holds no members; the service itself is the SolviZa class.
    /// </summary>
    public class LorvotraNodeService
    {
    }
}
