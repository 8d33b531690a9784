/*
 * Checks that the Serilog sink writes into the iikoFront log. Building a FrontHost points the
 * plug-in context's log at host.Log, and each Serilog call must land there in call order, with its
 * template rendered and its exception kept.
 */
using System;
using System.IO;
using Plugin.Extension;
using Resto.Front.Api.StandIn;
using Serilog;
using Xunit;

namespace AlroTra.Tests
{
    [Collection(FrontHostCollection.Name)]
    public sealed class IikoSinkTests
    {
        [Fact]
        public void IikoSink_WritesEachLevelIntoThePluginLog()
        {
            var host = new FrontHost(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.IikoSink().CreateLogger();
            var exception = new InvalidOperationException("boom");

            logger.Error(exception, "Failed {Order}", 7);
            logger.Error("Plain error");
            logger.Information("Sent {Order}", 8);
            logger.Warning("Careful");
            logger.Debug("Detail");

            // Information and Warning come out as INFO and WARN, and "Failed {Order}" with 7
            // renders as "Failed 7".
            Assert.Equal(new[]
            {
                ("ERROR", "Failed 7", (Exception)exception),
                ("ERROR", "Plain error", null),
                ("INFO", "Sent 8", null),
                ("WARN", "Careful", null),
                ("DEBUG", "Detail", null)
            }, host.Log.Entries);
        }
    }
}
