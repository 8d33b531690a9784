/*
 * Checks where the two config loaders get their settings: a file already in the host's configs
 * folder, a base file beside the test assembly that seeds that folder, or built-in defaults that
 * are then written there. Each test builds a fresh host through PluginHost, which gives it a new
 * temporary configs folder and drops the cached MenuApp config, so every Load reads from disk
 * again. The class joins the host collection because building a host sets the static plug-in
 * context.
 */
using System;
using System.IO;
using Clients.MenuApp.Models;
using Plugin.AlroTra.App.Extensions;
using Plugin.AlroTra.App.Helpers.Config;
using Plugin.AlroTra.App.Models;
using Xunit;

namespace AlroTra.Tests
{
    [Collection(FrontHostCollection.Name)]
    public sealed class ConfigLoaderTests
    {
        /// <summary>
        /// The base file sits beside the loader's assembly. In this class only the seeding test
        /// writes it, and that test deletes it in its finally block, so the other tests see no base
        /// file.
        /// </summary>
        private static readonly string BaseConfigPath =
            Path.Combine(Path.GetDirectoryName(typeof(MenuAppConfigLoader).Assembly.Location), "base.menuapp_config.xml");

        [Fact]
        public void Load_ReadsTheConfigsFolderFile()
        {
            var host = PluginHost.Create("http://127.0.0.1:5999/");

            var config = new MenuAppConfigLoader().Load();

            Assert.Equal("http://127.0.0.1:5999/", config.Server);
            Assert.Equal(MenuAppServerFixture.ClientId, config.ClientId);
            Assert.True(File.Exists(Path.Combine(host.ConfigsDirectory, "menuapp_config.xml")));
        }

        [Fact]
        public void Load_WithoutConfigsFolderFile_SeedsItFromTheBaseFile()
        {
            var host = PluginHost.Create();
            File.WriteAllText(BaseConfigPath, new MenuAppConfig { Server = "http://127.0.0.1:5998/", ClientId = 7, ClientSecret = "base" }.ToXml());
            try
            {
                var config = new MenuAppConfigLoader().Load();

                Assert.Equal(("http://127.0.0.1:5998/", 7, "base"), (config.Server, config.ClientId, config.ClientSecret));
                var saved = File.ReadAllText(Path.Combine(host.ConfigsDirectory, "menuapp_config.xml")).FromXml<MenuAppConfig>();
                Assert.Equal("base", saved.ClientSecret);
            }
            finally
            {
                File.Delete(BaseConfigPath);
            }
        }

        [Fact]
        public void Load_WithoutAnyFile_SavesTheDefaults()
        {
            var host = PluginHost.Create();

            var menuApp = new MenuAppConfigLoader().Load();
            var plugin = new AlroTraPluginConfigLoader().Load();

            Assert.Equal(MenuAppConfig.Default.Server, menuApp.Server);
            Assert.True(menuApp.OpenDiagnostic);
            Assert.NotNull(plugin);
            Assert.Equal(MenuAppConfig.Default.Server,
                File.ReadAllText(Path.Combine(host.ConfigsDirectory, "menuapp_config.xml")).FromXml<MenuAppConfig>().Server);
            Assert.True(File.Exists(Path.Combine(host.ConfigsDirectory, "alrotra_plugin_config.xml")));
        }
    }
}
