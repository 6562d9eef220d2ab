/*
 * Deletes old rows from the Logs.PayerRegistrationService table with one Dapper command and
 * reports the outcome as a MessageClass instead of throwing. Settings are read once in the
 * constructor, which fails at once when the AppSettings section or the DefaultConnection string is
 * absent. The delete itself runs against the log connection string held in AppSettings.
 */
using Application;
using Application.LogsCleanUp;
using Dapper;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Persistence.Repositories;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.LogsCleanUp
{
    public class CleanEventLogs : ICleanEventLogs
    {
        private readonly ILogger<CleanEventLogs> _logger;
        private readonly IDapper _dapperFactory;
        private readonly IConfiguration _iConfiguration;
        private readonly AppSettings _appSettings;
        private readonly string _connectionString = "";

        public CleanEventLogs(
           ILogger<CleanEventLogs> logger,
           IDapper dapperFactory,
           IConfiguration iConfiguration
       )
        {
            _logger = logger;
            _dapperFactory = dapperFactory;
            _iConfiguration = iConfiguration;
            _appSettings = _iConfiguration.GetSection("AppSettings").Get<AppSettings>() ?? throw new Exception("AppSettings values are missing in the configuration.");
            _connectionString = _iConfiguration.GetConnectionString("DefaultConnection") ?? throw new Exception("Database string is missing in the configuration.");
        }
        /// <summary>
        /// Returns StatusId 1 when the command ran and StatusId 0 when it threw. Any error is
        /// logged as critical and not rethrown, so callers must check StatusId.
        /// </summary>
        public async Task<MessageClass> DeletePreviousLogsAsync()
        {

            var result = new MessageClass();
            try
            {
                var currentTime = DateTime.Now;
                // The cutoff is 20 days before the current local time, not UTC, so rows are judged
                // against the machine's own time zone.
                var logDates = currentTime.AddDays(-20);
                // The cutoff goes to the database as an invariant "yyyy-MM-dd HH:mm:ss" string, so
                // it does not depend on the machine's culture. Rows whose TimeStamp is at or
                // before it are deleted.
                string formattedStartDate = logDates.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);


                var sqlquery = $@"DELETE FROM Logs.PayerRegistrationService WHERE TimeStamp <= @ResultedDate";
                var parameter = new DynamicParameters();
                parameter.Add("@ResultedDate", formattedStartDate);

                await _dapperFactory.ExecuteAsync(sql: sqlquery, commandType: CommandType.Text, param: parameter, connectionString: _appSettings.DMPSLOGEVENTSConnection);
                result.StatusMessage = "Record deleted successfully";
                result.StatusId = 1;
            }
            catch (Exception ex)
            {
                _logger.LogCritical("Request in DeleteCollectionRestrictionValidationLogsAsync: {@Request}", ex.InnerException?.Message ?? ex.Message);
                result.StatusMessage = "Error occurred while deleting records";
                result.StatusId = 0;
            }
            return result;
        }
    }
}
