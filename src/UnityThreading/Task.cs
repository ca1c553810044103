namespace UnityThreading {
    /// <summary>
    /// Invoked when a Task is ended.
    /// </summary>
    /// <param name="sender">the Task that has ended.</param>
    public delegate void TaskEndedEventHandler(Task sender);

    /// <summary>
    /// Sets when queued tasks are reordered, if they are reordered at all.
    /// </summary>
    public enum TaskSortingSystem
    {
        /// <summary>
        /// Tasks will never be reordered, FIFO system.
        /// </summary>
        NeverReorder = 0,

        /// <summary>
        /// Tasks will be reordered whenever a new task is added by order of the lowest starting task.
        /// </summary>
        ReorderWhenAdded = 1,

        /// <summary>
        /// Tasks will be reordered whenever the oldest task is executed.
        /// </summary>
        ReorderWhenExecuted = 2,
    }
}
