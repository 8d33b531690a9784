using System;
using System.IO;
using Plugin.AlroTra.App;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.StandIn;

namespace PluginHostExample
{
    /// <summary>
    ///     Does iikoFront's part: asks the (stand-in) host to load the plug-in class. The stand-in holds no licence.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var host = new FrontHost(Path.Combine(Path.GetTempPath(), "alrotra-example-configs"));
            try
            {
                using (host.LoadPlugin(typeof(AlroTraPlugin)))
                    Console.WriteLine("The plug-in started.");
                return 0;
            }
            catch (LicenseRestrictionException exception)
            {
                Console.WriteLine($"The host refused to start the plug-in: {exception.Message}");
                return 1;
            }
        }
    }
}
