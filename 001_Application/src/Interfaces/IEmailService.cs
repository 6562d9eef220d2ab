/*
 * Sends a message either fire-and-forget or with a success flag.
 */
using Application.Dtos;

namespace Application.Interfaces
{
    public interface IEmailService
    {
        Task SendEmailAsync(MessageDto messageDto);
        Task<bool> SendEmailWithFeedbackResponseAsync(MessageDto messageDto);
    }
}
