namespace ZalveRo.Shared.Interface
{
    /// <summary>
    /// The component that SolviZa hosts: imported through MEF, started and stopped with the service.
    /// </summary>
    public interface IGoService
    {
        void Start(bool asService);

        void Stop();
    }
}
