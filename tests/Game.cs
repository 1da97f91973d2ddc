using System;
using System.IO;
using MeleeExpansion;
using PerfectRandom.Sulfur.Core;
using PerfectRandom.Sulfur.Core.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// DashHudLayout and LoadingScreenState keep their state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

namespace MeleeExpansion.Tests
{
    // Plays the game's and BepInEx's part as example/Program.cs does.
    internal static class Game
    {
        // All that the session prints, so a test can count warnings made before it ran.
        internal static readonly StringWriter Output = new StringWriter();

        internal static PlayerSetting padding;
        internal static UIManager uiManager;
        private static Canvas canvas;

        static Game()
        {
            Console.SetOut(Output);
            // BepInEx loads the plugin before the game runs, so Plugin.Log is set for every warning.
            new GameObject("BepInEx").AddComponent<Plugin>();
        }

        // Replaces the game's objects with new ones, then waits until Place reads them again.
        internal static void Start(int width, int height, float? hudScale = null, object hudPadding = null, UIState overlay = UIState.Hidden)
        {
            // As on a scene change, the old objects are destroyed; the mod looks them up again only then.
            if (canvas != null)
            {
                UnityEngine.Object.Destroy(canvas);
            }
            if (padding != null)
            {
                UnityEngine.Object.Destroy(padding);
            }
            Screen.SetResolution(width, height, true);

            CanvasManager canvasManager = new GameObject("CanvasManager").AddComponent<CanvasManager>();
            if (hudScale != null)
            {
                GameObject hud = new GameObject("HUD");
                canvas = hud.AddComponent<Canvas>();
                canvas.scaleFactor = hudScale.Value;
                canvasManager.canvasScaler = hud.AddComponent<CanvasScaler>();
            }
            AsyncAssetLoading assetLoading = new GameObject("AsyncAssetLoading").AddComponent<AsyncAssetLoading>();
            if (hudPadding != null)
            {
                padding = new PlayerSetting();
                padding.currentValue = hudPadding;
                assetLoading.settings["Display_UltrawideHUDPadding"] = padding;
            }
            uiManager = new GameObject("UIManager").AddComponent<UIManager>();
            uiManager.loadingOverlay = new GameObject("LoadingOverlay").AddComponent<LoadingOverlay>();
            uiManager.loadingOverlay.state = overlay;
            WaitForRefresh();
        }

        // DashHudLayout re-reads the game every 0.5 s of unscaled time.
        internal static void WaitForRefresh()
        {
            System.Threading.Thread.Sleep(600);
        }

        // Loads the plugin as BepInEx does and runs one GUI pass; returns what it printed.
        internal static string GuiPass()
        {
            int start = Output.GetStringBuilder().Length;
            new GameObject("BepInEx").AddComponent<Plugin>().gameObject.SendMessage("OnGUI");
            return Output.ToString().Substring(start);
        }
    }
}
