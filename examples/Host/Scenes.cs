// The scenes the main path loads, registered by name and build index. Each is built in code with
// the objects, components, inspector values and wiring its scripts look up.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The ad-control server's address for AdsManager (the stand-in on 127.0.0.1).</summary>
    public static string AdControlUrl = "";

    public static void RegisterAll()
    {
        Register("save_select", 0, SaveSelect);
        Register("intro", 1, Intro);
        Register("hub", 2, Hub);
        Register("level_1", 3, Level1);
    }

    static void Register(string name, int index, Action build) => EngineHost.RegisterScene(name, index, () =>
    {
        Kit.NewScene();
        build();
    });

    /// <summary>Every scene holds the ads object; the first one lives on, later copies destroy
    /// themselves in Awake.</summary>
    static void AdsObject() => Kit.Add<AdsManager>("Ads Manager", a => a.controlUrl = AdControlUrl);
}
