/*
 * Deletes earlier logs and reports the outcome as a MessageClass.
 */
namespace Application.LogsCleanUp
{
    public interface ICleanEventLogs
    {
        Task<MessageClass> DeletePreviousLogsAsync();
    }
}
