namespace Dalrarel.renbeRo.Tools
{
    /// <summary>
    /// 日志的模块
    /// </summary>
    enum Module
    {
        System,
        Communication,
        ActivePeer,
        SharePublish,
        TransferTasks,
    }

    /// <summary>
    /// 日志的类型
    /// </summary>
    enum LogType
    {
        Debug,
        Hint,
        Error,
    }
}
