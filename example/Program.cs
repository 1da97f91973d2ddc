// The example: does the game's and BepInEx's part, so the mod runs here as in the game.
// dotnet run --project example -- WIDTH HEIGHT [HUD_SCALE] [HUD_PADDING] [loading]
// It prints nothing of its own: what shows is the stand-ins' output, the GUI.Box line and any warning.
using System.Globalization;
using MeleeExpansion;
using PerfectRandom.Sulfur.Core;
using PerfectRandom.Sulfur.Core.UI;
using UnityEngine;
using UnityEngine.UI;

CultureInfo invariant = CultureInfo.InvariantCulture;
Screen.SetResolution(int.Parse(args[0], invariant), int.Parse(args[1], invariant), true);

// The game's part.
CanvasManager canvasManager = new GameObject("CanvasManager").AddComponent<CanvasManager>();
if (args.Length > 2)
{
    GameObject hud = new GameObject("HUD");
    hud.AddComponent<Canvas>().scaleFactor = float.Parse(args[2], invariant);
    canvasManager.canvasScaler = hud.AddComponent<CanvasScaler>();
}
AsyncAssetLoading assetLoading = new GameObject("AsyncAssetLoading").AddComponent<AsyncAssetLoading>();
if (args.Length > 3)
{
    PlayerSetting padding = new PlayerSetting();
    padding.currentValue = float.Parse(args[3], invariant);
    assetLoading.settings["Display_UltrawideHUDPadding"] = padding;
}
UIManager uiManager = new GameObject("UIManager").AddComponent<UIManager>();
uiManager.loadingOverlay = new GameObject("LoadingOverlay").AddComponent<LoadingOverlay>();
uiManager.loadingOverlay.state = args.Length > 4 && args[4] == "loading" ? UIState.Shown : UIState.Hidden;

// BepInEx's part: load the plugin, then one GUI pass.
new GameObject("BepInEx").AddComponent<Plugin>().gameObject.SendMessage("OnGUI");
