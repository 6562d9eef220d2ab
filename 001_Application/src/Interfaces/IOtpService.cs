/*
 * Sends an OTP to an email, verifies an email and OTP pair, and loads a TransactionOtp by its
 * code.
 */
using Domain.Entities;

namespace Application.Interfaces
{
    public interface IOtpService
    {
        Task<Response<string>> SendOtpAsync(string email);
        Task<bool> VerifyOtpAsync(string email, string otp);
        Task<TransactionOtp> GetTransactionOtpAsync(string transactionOtpCode);
    }
}
