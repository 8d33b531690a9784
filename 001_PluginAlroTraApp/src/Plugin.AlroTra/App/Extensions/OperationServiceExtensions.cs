/*
 * Wraps the operation service's error, warning and notification messages so each one shows on
 * screen under the sender name "AlroTra", gets a default timeout and is written to the log. Each
 * wrapper catches and logs any failure rather than rethrowing it, so a problem with showing a
 * message does not break the caller's flow.
 */
using Resto.Front.Api;
using Serilog;
using System;

namespace Plugin.AlroTra.App.Extensions
{
    public static class OperationServiceExtensions
    {
        public static void AddErrorMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                // Errors stay on screen longest by default: 8 seconds here, against 4 for warnings
                // and 2 for notifications.
                timeout = timeout ?? TimeSpan.FromSeconds(8);

                // A null service or a blank message is ignored silently and nothing is logged.
                if (operationService == null || string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                // This three-argument call binds to the service's own method, not back to this
                // extension, since a string cannot fill the timeout parameter.
                operationService.AddErrorMessage(message, "AlroTra", timeout);

                // Logged only after the message was handed to the service without an exception.
                Log.Information("Notification [ERROR] {Sender} {Timeout}: {Message}", "AlroTra", timeout, message);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, exception.Message);
            }
        }

        public static void AddNotificationMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                timeout = timeout ?? TimeSpan.FromSeconds(2);

                if (operationService == null || string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                operationService.AddNotificationMessage(message, "AlroTra", timeout);

                Log.Information("Notification [INFO] {Sender} {Timeout}: {Message}", "AlroTra", timeout, message);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, exception.Message);
            }
        }

        public static void AddWarningMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                timeout = timeout ?? TimeSpan.FromSeconds(4);

                if (operationService == null || string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                operationService.AddWarningMessage(message, "AlroTra", timeout);

                Log.Information("Notification [WARN] {Sender} {Timeout}: {Message}", "AlroTra", timeout, message);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, exception.Message);
            }
        }
    }
}
