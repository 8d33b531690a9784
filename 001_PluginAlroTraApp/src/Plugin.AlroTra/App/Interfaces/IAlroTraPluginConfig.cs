/*
 * Marker interface for the plug-in's config; it declares no members.
 */
namespace Plugin.AlroTra.App.Interfaces
{
    public interface IAlroTraPluginConfig
    {
    }
}
