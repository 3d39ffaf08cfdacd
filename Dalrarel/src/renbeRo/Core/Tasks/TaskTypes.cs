using System.Collections.Generic;

namespace Dalrarel.renbeRo.Core.Tasks
{
    /// <summary>
    /// 任务状态
    /// </summary>
    enum TaskStatus
    {
        /// <summary>
        /// 正在传输
        /// </summary>
        Transfering,
        /// <summary>
        /// 已完成
        /// </summary>
        Completed,
    }

    /// <summary>
    /// 任务优先级
    /// </summary>
    enum TaskPriviledge
    {
        VeryLow = -2,
        Low = -1,
        Normal = 0,
        High,
        VeryHigh,
    }

    /// <summary>
    /// 任务变动的事件
    /// </summary>
    enum TaskEvent
    {
        /// <summary>
        /// 观察者挂接时通知已加载的全部任务，task为null
        /// </summary>
        TasksLoaded,
        TaskAdded,
        TaskRemoved,
        TaskCompleted,
    }

    /// <summary>
    /// 数据块的状态
    /// </summary>
    public enum PieceStatus
    {
        Empty,
        Receiving,
        Ready,
    }

    /// <summary>
    /// 任务变动的观察者
    /// TransferService在它的消息线程上调用(HookObserver时在调用线程上)
    /// </summary>
    interface ITaskObserver
    {
        /// <summary>
        /// tasks: 全部任务的拷贝; task: 发生变动的任务(TasksLoaded时为null)
        /// </summary>
        void OnTaskStatusChanged(List<Task> tasks, Task task, TaskEvent tEvent);
    }
}
