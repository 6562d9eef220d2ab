/*
 * Issues emailed one-time codes and checks them against stored hashes, and looks up transaction
 * codes. SendOtpAsync throttles per email, retires an earlier open code, stores a hash of the new
 * code with a five-minute expiry and emails the plain code. VerifyOtpAsync matches a submitted
 * code against the newest open record for that email and allows three comparisons per code. Both
 * save through the context's audited SaveChangesAsync with no user id.
 */
using Application;
using Application.Interfaces;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Application.Dtos;

namespace Infrastructure.Persistence.Repositories;

public class OtpService : IOtpService
{
    private readonly ApplicationDbContext _context;
    private readonly IEmailService _emailService;

    public OtpService(ApplicationDbContext context,
        IEmailService emailService)
    {
        _context = context;
        _emailService = emailService;
    }

    public async Task<Response<string>> SendOtpAsync(string email)
    {
        var utcNow = DateTime.UtcNow;

        // Rate limit
        var recentCount = await _context.OtpCodes
            .Where(x => x.Email == email &&
                        x.CreatedAt > utcNow.AddMinutes(-10))
            .CountAsync();

        // Every record created for the email in the last ten minutes counts, used or not, so a
        // fourth request inside that window throws. For example, requests at minutes 0, 2 and 4
        // block another until the first is more than ten minutes old.
        if (recentCount >= 3)
            throw new InvalidOperationException("Too many OTP requests. Try again later.");

        var otp = OtpHelper.GenerateOtp(6);
        var otpHash = OtpHelper.Hash(otp);

        var existing = await _context.OtpCodes
            .Where(x => x.Email == email && !x.IsUsed)
            .FirstOrDefaultAsync();

        // The earlier open code is marked used and expired before the new one is stored, so it can
        // no longer verify.
        if (existing != null)
        {
            existing.IsUsed = true;
            existing.ExpiresAt = utcNow;
            await _context.SaveChangesAsync();
        }

        var record = new OtpCode
        {
            Email = email,
            CodeHash = otpHash,
            CreatedAt = utcNow,
            ExpiresAt = utcNow.AddMinutes(5)
        };

        // The record is saved before the email is sent, so if sending fails the stored code still
        // exists and still counts toward the rate limit.
        _context.OtpCodes.Add(record);
        await _context.SaveChangesAsync();

        var emailBody = @"<h2> Complete Registration </h2>
                        <p>We've issued a one-time code as an additional security check. 
                        Please enter the code below in your open browser window to complete your registration.</p>    

                       <h2>" + otp + @"</h2>
                    ";

        MessageDto messageDto = new MessageDto(to: new string[] { email.Trim() },
                                                    subject: "Verification OTP",
                                                    content: emailBody, null);
        await _emailService.SendEmailAsync(messageDto);

        return new Response<string>("OTP sent successfully.", true);
    }

    public async Task<bool> VerifyOtpAsync(string email, string otp)
    {
        var utcNow = DateTime.UtcNow;
        var otpHash = OtpHelper.Hash(otp);

        var record = await _context.OtpCodes
            .Where(x => x.Email == email && !x.IsUsed && x.ExpiresAt > utcNow)
            .OrderByDescending(x => x.CreatedAt)
            .FirstOrDefaultAsync();

        if (record == null)
            return false;

        // For example, the third call moves the count from 2 to 3 and is still compared. A fourth
        // call on the same code sees 3 and throws rather than returning false.
        if (record.AttemptCount >= 3)
            throw new Exception("OTP attempt limit exceeded.");

        // The attempt is counted and saved before the comparison, so wrong guesses persist across
        // calls. AttemptCount is a concurrency token, so a call that read the count before another
        // call saved its attempt fails here and its code is not compared.
        record.AttemptCount++;
        await _context.SaveChangesAsync();

        if (record.CodeHash != otpHash)
        {
            return false;
        }

        // A matched code is marked used, so the same code cannot be verified twice.
        record.IsUsed = true;
        await _context.SaveChangesAsync();

        return true;
    }

    /// <summary>
    /// Finds the transaction OTP issued under the given code, or null when there is none.
    /// </summary>
    public async Task<TransactionOtp> GetTransactionOtpAsync(string transactionOtpCode)
    {
        return await _context.Set<TransactionOtp>()
            .Where(x => x.Code == transactionOtpCode)
            .FirstOrDefaultAsync();
    }
}
