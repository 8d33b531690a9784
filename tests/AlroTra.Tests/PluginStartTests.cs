/*
 * Checks that a host created without a licence refuses to load the plugin and leaves the discount
 * payment processor unregistered.
 */
using Plugin.AlroTra.App;
using Plugin.AlroTra.App.Processors;
using Plugin.Extension;
using Resto.Front.Api.Exceptions;
using Xunit;

namespace AlroTra.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one at a time, never in parallel with each other.
    /// </summary>
    [Collection(FrontHostCollection.Name)]
    public sealed class PluginStartTests
    {
        [Fact]
        public void Host_WithoutLicence_RefusesToStartThePlugin()
        {
            var host = PluginHost.Create();

            var refused = Assert.Throws<LicenseRestrictionException>(() => host.LoadPlugin(typeof(AlroTraPlugin)));

            // The refusal must name this plugin's licence module id, not just any licence failure.
            Assert.Contains(Consts.PluginLicenseModuleId.ToString(), refused.Message);
        }

        [Fact]
        public void DiscountPaymentSystem_WithoutLicence_IsNotRegistered()
        {
            PluginHost.Create();

            // Without a licence, Register is expected to return null.
            Assert.Null(MenuAppDiscountPaymentProcessor.Register());
        }
    }
}
