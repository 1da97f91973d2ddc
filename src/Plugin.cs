using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace MeleeExpansion
{
    // The class BepInEx creates: it binds the Dash HUD settings and draws the panel on each GUI pass.
    [BepInPlugin("MeleeExpansion", "MeleeExpansion", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        // Static, so that DashHudLayout and LoadingScreenState can warn without a plugin instance.
        internal static ManualLogSource Log;

        private const string Section = "Dash HUD";
        private const float PanelWidth = 200f;   // reference units, as in DashHudLayout's example
        private const float PanelHeight = 60f;

        private ConfigEntry<DashHudAnchor> anchor;
        private ConfigEntry<float> offsetX;
        private ConfigEntry<float> offsetY;

        private void Awake()
        {
            Log = Logger;
            anchor = Config.Bind(Section, "Anchor", DashHudAnchor.BottomRight, "Where the panel sits on the screen.");
            offsetX = Config.Bind(Section, "OffsetX", 0f, "Shift in reference units (1080p); positive moves the panel right.");
            offsetY = Config.Bind(Section, "OffsetY", 0f, "Shift in reference units (1080p); positive moves the panel up.");
        }

        private void OnGUI()
        {
            // The loading screen covers gameplay, so the panel would float over it.
            if (LoadingScreenState.IsShown())
            {
                return;
            }
            DashHudPlacement placement = DashHudLayout.Place(PanelWidth, PanelHeight, anchor.Value, offsetX.Value, offsetY.Value);
            GUI.Box(placement.Panel, "Dash");
        }
    }
}
