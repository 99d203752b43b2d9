// Stand-in for BepInEx, the plugin loader that creates each class carrying BepInPlugin.
using System;

namespace BepInEx
{
    public class BepInPlugin : Attribute { public BepInPlugin(string GUID, string Name, string Version) { } }

    public abstract class BaseUnityPlugin { protected Logging.ManualLogSource Logger { get; } = new(); }
}

namespace BepInEx.Logging
{
    public class ManualLogSource { public void LogError(object data) => Console.WriteLine(data); }
}
