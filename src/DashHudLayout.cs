/*
 * Computes the on-screen rectangle, in whole pixels, of the Dash HUD panel for a chosen anchor and
 * offset. Place first calls a throttled Refresh, which resolves the game's types by reflection
 * once and then, at most every half second, re-reads the HUD canvas and the ultrawide padding into
 * static caches. Place then takes a scale from the canvas scale factor, or from screen height when
 * that is unreadable, caps it so the panel plus margins fit, and positions and clamps the panel. A
 * lookup failure logs one warning and falls back to neutral values instead of throwing.
 */
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace MeleeExpansion
{
    // Sizes and positions the Dash HUD panel so it keeps a constant on-screen size across resolutions
    // and matches the game's other HUD elements: the HUD canvas scale (CanvasManager.canvasScaler) and
    // Ultrawide HUD Padding (AsyncAssetLoading.GetSetting("Display_UltrawideHUDPadding")).
    internal static class DashHudLayout
    {
        internal const float ReferenceHeight = 1080f;   // panel dimensions are given for 1080p
        internal const float EdgeMargin = 34f;          // reference gap between the screen edge and the HUD frame
        internal const float FeedbackReachAbove = 32f;  // lowest the feedback line extends above the panel

        /// <summary>
        /// Key passed to the game's GetSetting lookup; the returned setting's currentValue is read
        /// as padding in canvas units.
        /// </summary>
        private const string HudPaddingSettingName = "Display_UltrawideHUDPadding";
        private const float RefreshInterval = 0.5f;     // reflection + setting refresh cadence

        /// <summary>
        /// Set before the lookups run, so reflection is attempted only once even when every member
        /// is missing.
        /// </summary>
        private static bool reflectionResolved;
        private static PropertyInfo pCanvasManagerInstance;  // CanvasManager.Instance (static)
        private static FieldInfo fCanvasManagerScaler;       // CanvasManager.canvasScaler
        private static PropertyInfo pAsyncAssetLoadingInstance; // AsyncAssetLoading.Instance (static)
        private static MethodInfo mGetSetting;               // AsyncAssetLoading.GetSetting(string)
        private static PropertyInfo pSettingCurrentValue;    // PlayerSetting.currentValue
        /// <summary>
        /// One-shot flags, so each warning source logs at most once however often the lookups keep
        /// failing.
        /// </summary>
        private static bool scaleSourceWarned;
        private static bool paddingSourceWarned;
        /// <summary>
        /// Latched after any exception while reading the padding; from then on padding stays zero
        /// and the game is not queried again.
        /// </summary>
        private static bool paddingUnavailable;

        /// <summary>
        /// Starts at negative infinity so the very first Place call refreshes immediately.
        /// </summary>
        private static float nextRefreshTime = float.NegativeInfinity;
        /// <summary>
        /// Cached HUD canvas whose scaleFactor drives the panel scale; Unity's null check makes a
        /// destroyed canvas look unset, so it is looked up again.
        /// </summary>
        private static Canvas gameHudCanvas;
        private static Object hudPaddingSetting;
        private static float hudPaddingUnits;

        /// <summary>
        /// Returns the panel rectangle with y measured down from the top edge, plus the scale used.
        /// Example on 2560x1440 with no readable canvas and no padding: a 300x100 panel gets scale
        /// 1440/1080 ≈ 1.333, size 400x133.3 and margin 45.3; BottomRight gives x = 2560 - 45.3 -
        /// 400 = 2114.7 and y = 1440 - 45.3 - 133.3 = 1261.3, floored to (2114, 1261).
        /// </summary>
        internal static DashHudPlacement Place(float panelWidth, float panelHeight, DashHudAnchor anchor, float offsetX, float offsetY)
        {
            Refresh();

            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            // Kept apart from scale: the padding below is converted with the uncapped game scale,
            // while size and margins use the possibly capped one.
            float gameScale = GameHudScaleFactor();
            float scale = gameScale;

            // Never let the panel outgrow the screen: cap the scale at what fits.
            float pixelBudgetWidth = panelWidth + 2f * EdgeMargin;
            float pixelBudgetHeight = panelHeight + 2f * EdgeMargin;
            // For the same 300x100 panel the budget is 368x168, so maxScale = min(2560/368,
            // 1440/168) ≈ 6.96 and the 1.333 scale is left alone.
            float maxScale = Mathf.Min(screenWidth / pixelBudgetWidth, screenHeight / pixelBudgetHeight);
            // The maxScale > 0 test skips the cap when the screen reports zero size, which would
            // otherwise shrink the panel to nothing.
            if (maxScale > 0f && scale > maxScale)
            {
                scale = maxScale;
            }

            float width = panelWidth * scale;
            float height = panelHeight * scale;
            float margin = EdgeMargin * scale;

            // "Ultrawide HUD Padding" is in canvas units; it insets the left and right anchors.
            float padding = Mathf.Max(0f, hudPaddingUnits) * gameScale;
            // Only the left and right anchors are inset by the padding; centered anchors ignore
            // it.
            float left = padding + margin;

            float right = screenWidth - padding - margin - width;
            float horizontalCenter = (screenWidth - width) / 2f;
            float top = margin;
            // Positions use a top-left origin: top is the margin, bottom is the screen height
            // minus margin and panel height.
            float bottom = screenHeight - margin - height;
            float verticalCenter = (screenHeight - height) / 2f;

            float x;
            float y;
            switch (anchor)
            {
                case DashHudAnchor.BottomCenter: x = horizontalCenter; y = bottom; break;
                case DashHudAnchor.BottomLeft:   x = left;             y = bottom; break;
                case DashHudAnchor.MiddleRight:  x = right;            y = verticalCenter; break;
                case DashHudAnchor.MiddleLeft:   x = left;             y = verticalCenter; break;
                case DashHudAnchor.TopRight:     x = right;            y = top; break;
                case DashHudAnchor.TopCenter:    x = horizontalCenter; y = top; break;
                case DashHudAnchor.TopLeft:      x = left;             y = top; break;
                // Covers BottomRight and any value outside the named anchors.
                default:                         x = right;            y = bottom; break; // BottomRight
            }

            x += offsetX * scale;
            // y grows downward here, so a positive offsetY moves the panel up; both offsets are in
            // reference units and scale with the panel.
            y -= offsetY * scale;

            // Keeps the panel on screen after offsets; when the panel is wider or taller than the
            // screen, the upper bound drops to 0 and the panel pins to that edge.
            x = Mathf.Clamp(x, 0f, Mathf.Max(0f, screenWidth - width));
            y = Mathf.Clamp(y, 0f, Mathf.Max(0f, screenHeight - height));

            // Whole physical pixels.
            x = Mathf.Floor(x);
            y = Mathf.Floor(y);

            var placement = new DashHudPlacement();
            placement.Scale = scale;
            placement.Panel = new Rect(x, y, width, height);
            // True when there is less than 32 reference units of room above the panel, so a
            // feedback line drawn above it would leave the screen.
            placement.FeedbackBelow = y < FeedbackReachAbove * scale;
            return placement;
        }

        /// <summary>
        /// Prefers the live canvas scale factor, rejecting zero, negative, NaN and infinite values;
        /// otherwise uses screen height over 1080, e.g. 720/1080 ≈ 0.667, or 1 if the screen height
        /// is zero.
        /// </summary>
        private static float GameHudScaleFactor()
        {
            if (gameHudCanvas != null)
            {
                float canvasScale = gameHudCanvas.scaleFactor;
                if (canvasScale > 0f && !float.IsNaN(canvasScale) && !float.IsInfinity(canvasScale))
                {
                    return canvasScale;
                }
            }

            float fallback = Screen.height / ReferenceHeight;
            return fallback > 0f ? fallback : 1f;
        }

        private static void Refresh()
        {
            // Unscaled time keeps refreshes running while the game is paused with a time scale of
            // zero.
            float now = Time.unscaledTime;
            if (now < nextRefreshTime)
            {
                return;
            }
            // Scheduled before the work, so a refresh that fails still waits the full half second
            // before the next try.
            nextRefreshTime = now + RefreshInterval;

            ResolveReflection();
            RefreshGameHudCanvas();
            RefreshHudPadding();
        }

        private static void ResolveReflection()
        {
            if (reflectionResolved)
            {
                return;
            }
            reflectionResolved = true;

            System.Type canvasManagerType = AccessTools.TypeByName("PerfectRandom.Sulfur.Core.CanvasManager");
            if (canvasManagerType != null)
            {
                pCanvasManagerInstance = AccessTools.Property(canvasManagerType, "Instance");
                fCanvasManagerScaler = AccessTools.Field(canvasManagerType, "canvasScaler");
            }

            System.Type assetLoadingType = AccessTools.TypeByName("PerfectRandom.Sulfur.Core.AsyncAssetLoading");
            System.Type playerSettingType = AccessTools.TypeByName("PerfectRandom.Sulfur.Core.PlayerSetting");
            if (assetLoadingType != null)
            {
                pAsyncAssetLoadingInstance = AccessTools.Property(assetLoadingType, "Instance");
                mGetSetting = AccessTools.Method(assetLoadingType, "GetSetting", new[] { typeof(string) });
            }
            if (playerSettingType != null)
            {
                pSettingCurrentValue = AccessTools.Property(playerSettingType, "currentValue");
            }

            if (pCanvasManagerInstance == null || fCanvasManagerScaler == null)
            {
                WarnScaleSource("CanvasManager.Instance / CanvasManager.canvasScaler not found");
            }
            if (pAsyncAssetLoadingInstance == null || mGetSetting == null || pSettingCurrentValue == null)
            {
                WarnPaddingSource("AsyncAssetLoading.GetSetting / PlayerSetting.currentValue not found");
            }
        }

        // The Canvas the game's HUD lives on, recovered from CanvasManager.canvasScaler.
        private static void RefreshGameHudCanvas()
        {
            // Unity's overloaded equality treats a destroyed canvas as null, so it is fetched
            // again once it is gone.
            if (gameHudCanvas != null)
            {
                return; // cached until it is destroyed
            }
            if (pCanvasManagerInstance == null || fCanvasManagerScaler == null)
            {
                return;
            }

            try
            {
                // The as-cast plus Unity null check rejects both a missing singleton and one whose
                // object has been destroyed.
                Object instance = pCanvasManagerInstance.GetValue(null, null) as Object;
                if (instance == null)
                {
                    return;
                }
                CanvasScaler scaler = fCanvasManagerScaler.GetValue(instance) as CanvasScaler;
                if (scaler == null)
                {
                    WarnScaleSource("CanvasManager.canvasScaler is empty");
                    return;
                }
                // The Canvas is taken from the scaler's GameObject; when it is missing the cache
                // stays empty and the fallback scale stays in use.
                gameHudCanvas = scaler.GetComponent<Canvas>();
                if (gameHudCanvas == null)
                {
                    WarnScaleSource("CanvasManager.canvasScaler has no Canvas");
                }
            }
            catch (System.Exception ex)
            {
                WarnScaleSource(ex.GetType().Name + ": " + ex.Message);
            }
        }

        private static void RefreshHudPadding()
        {
            // Without the reflection members, or after an earlier failure, padding is forced to
            // zero on every refresh.
            if (paddingUnavailable || pAsyncAssetLoadingInstance == null || mGetSetting == null || pSettingCurrentValue == null)
            {
                hudPaddingUnits = 0f;
                return;
            }

            try
            {
                if (hudPaddingSetting == null)
                {
                    object manager = pAsyncAssetLoadingInstance.GetValue(null, null);
                    // The second test catches a Unity object that is destroyed but still
                    // referenced.
                    if (manager == null || (manager is Object managerObject && managerObject == null))
                    {
                        hudPaddingUnits = 0f;
                        return;
                    }
                    hudPaddingSetting = mGetSetting.Invoke(manager, new object[] { HudPaddingSettingName }) as Object;
                    if (hudPaddingSetting == null)
                    {
                        hudPaddingUnits = 0f; // setting not registered
                        return;
                    }
                }

                // Re-read on every refresh, so a change to the setting shows within half a second;
                // a non-float value, NaN or infinity counts as zero padding.
                object currentValue = pSettingCurrentValue.GetValue(hudPaddingSetting, null);
                float value = currentValue is float ? (float)currentValue : 0f;
                hudPaddingUnits = float.IsNaN(value) || float.IsInfinity(value) ? 0f : value;
            }
            catch (System.Exception ex)
            {
                // Reflection wraps exceptions thrown inside the game's code in
                // TargetInvocationException, so the inner exception is logged as the cause.
                System.Exception cause = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                WarnPaddingSource(cause.GetType().Name + ": " + cause.Message);
                // Disables padding for the rest of the session rather than retrying a failing call
                // every half second.
                paddingUnavailable = true;
                hudPaddingSetting = null;
                hudPaddingUnits = 0f;
            }
        }

        /// <summary>
        /// Each warn method logs only its first reason; the null-conditional skips logging when the
        /// plugin logger is not set.
        /// </summary>
        private static void WarnScaleSource(string reason)
        {
            if (scaleSourceWarned)
            {
                return;
            }
            scaleSourceWarned = true;
            Plugin.Log?.LogWarning("Dash HUD: cannot read the game's HUD scale (" + reason + "); sizing by screen height only.");
        }

        private static void WarnPaddingSource(string reason)
        {
            if (paddingSourceWarned)
            {
                return;
            }
            paddingSourceWarned = true;
            Plugin.Log?.LogWarning("Dash HUD: cannot read the HUD padding setting (" + reason + "); ignoring it.");
        }
    }

    /// <summary>
    /// BottomRight comes first, so it is the enum's default value and lands in the switch's default
    /// branch in Place.
    /// </summary>
    public enum DashHudAnchor
    {
        BottomRight,
        BottomCenter,
        BottomLeft,
        MiddleRight,
        MiddleLeft,
        TopRight,
        TopCenter,
        TopLeft,
    }

    /// <summary>
    /// Result of Place: Scale is the capped factor, Panel is in screen pixels with a top-left
    /// origin, and FeedbackBelow tells callers to draw feedback under the panel.
    /// </summary>
    internal struct DashHudPlacement
    {
        public float Scale;
        public Rect Panel;
        public bool FeedbackBelow;
    }
}
