/*
 * Task lifecycle states plus a generic interface for reporting progress values.
 */
namespace IteratorTasks
{
    public interface IProgress<T>
    {
        void Report(T value);
    }

    public enum TaskStatus
    {
        Created,
        Running,
        RanToCompletion,
        Canceled,
        Faulted
    }
}
