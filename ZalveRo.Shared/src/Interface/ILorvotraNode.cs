namespace ZalveRo.Shared.Interface
{
    /// <summary>
    /// A grid node that polls the FentaLio server for engine tasks and posts the results.
    /// </summary>
    public interface ILorvotraNode
    {
        void Launch(bool asService);

        void Terminate();
    }
}
