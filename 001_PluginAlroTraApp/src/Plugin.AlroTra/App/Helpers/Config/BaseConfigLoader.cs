/*
 * Loads a TConfig settings object from XML and creates a working file on first use. Subclasses
 * supply the two file names and a default object. Load prefers the working file in the integration
 * configs directory, then the base file beside the plugin assembly, then the default, and in the
 * last two cases Save writes the result as the new working file.
 */
using System.IO;
using System.Reflection;
using Plugin.AlroTra.App.Extensions;
using Plugin.AlroTra.App.Interfaces;

namespace Plugin.AlroTra.App.Helpers.Config
{
    public abstract class BaseConfigLoader<TConfig> where TConfig : class
    {
        protected abstract string BaseConfigFileName { get; }

        protected abstract string ConfigFileName { get; }

        protected abstract TConfig GetDefaultConfig();

        protected virtual string GetConfigAsString(TConfig config)
        {
            return config.ToXml();
        }

        protected virtual TConfig GetConfigAsObject(string config)
        {
            return config.FromXml<TConfig>();
        }

        protected virtual string GetBaseConfigFilePath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);
        }

        protected virtual string GetConfigFilePath()
        {
            return Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);
        }

        public virtual TConfig Load()
        {
            // The default is built on every call but is returned only when neither file exists.
            TConfig config = GetDefaultConfig();
            var configFilePath = GetConfigFilePath();
            // An existing working file is returned as parsed and is not rewritten.
            if (File.Exists(configFilePath))
                return GetConfigAsObject(File.ReadAllText(configFilePath));
            configFilePath = GetBaseConfigFilePath();
            if (File.Exists(configFilePath))
            {
                config = GetConfigAsObject(File.ReadAllText(configFilePath));
                Save(config);
                return config;
            }
            Save(config);
            return config;
        }

        public virtual void Save(TConfig config)
        {
            // Overwrites the working file in the integration configs directory.
            File.WriteAllText(GetConfigFilePath(), config.ToXml());
        }
    }
}
