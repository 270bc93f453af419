// Stand-in for BepInEx's chain loader: the list of loaded plug-ins by GUID, filled by the host.
using System.Collections.Generic;
using System.Reflection;

namespace BepInEx.Bootstrap
{
    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
    }

    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

        /// <summary>Called by the host for each plug-in it loads.</summary>
        public static void Register(BaseUnityPlugin plugin)
        {
            var metadata = plugin.GetType().GetCustomAttribute<BepInPlugin>();
            PluginInfos[metadata.GUID] = new PluginInfo { Metadata = metadata, Instance = plugin };
        }
    }
}
