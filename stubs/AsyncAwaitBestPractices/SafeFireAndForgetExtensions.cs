// Stand-in for AsyncAwaitBestPractices' SafeFireAndForget: runs a task without awaiting it and hands its exception to a handler.
namespace AsyncAwaitBestPractices;

public static class SafeFireAndForgetExtensions
{
    /// <summary>
    /// An exception of the task goes to <paramref name="onException"/>, or is dropped when there is none; it never escapes.
    /// </summary>
    public static async void SafeFireAndForget(this Task task, Action<Exception>? onException = null)
    {
        try
        {
            await task;
        }
        catch (Exception ex)
        {
            onException?.Invoke(ex);
        }
    }
}
