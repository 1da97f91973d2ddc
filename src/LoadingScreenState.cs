/*
 * Reports whether the game's loading overlay is currently shown. IsShown resolves the game's types
 * and members by reflection on first use, then on each call reads the singleton manager, its
 * overlay and the overlay's state, and compares that state to the cached Shown value. A missing
 * type or member, or an exception while reading, latches the class into an unavailable mode in
 * which it logs once and answers false.
 */
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace MeleeExpansion
{
    // Whether the game's loading screen is covering gameplay. The value sits in game code the mod
    // cannot reference directly, so it is read by reflection (resolved once):
    // UIManager.Instance.loadingOverlay.state == UIState.Shown.
    internal static class LoadingScreenState
    {
        /// <summary>
        /// Set before resolving, so resolution runs at most once even when it fails.
        /// </summary>
        private static bool resolved;
        /// <summary>
        /// Never cleared once set: every later call returns false without touching reflection.
        /// </summary>
        private static bool unavailable;
        private static PropertyInfo pUIManagerInstance;  // UIManager.Instance (static)
        private static FieldInfo fLoadingOverlay;        // UIManager.loadingOverlay
        private static FieldInfo fOverlayState;          // LoadingOverlay.state
        /// <summary>
        /// A boxed enum value; Equals works because Resolve checks that the state field has exactly
        /// this enum type, so the value read boxes to the same type.
        /// </summary>
        private static object shownValue;                // UIState.Shown

        internal static bool IsShown()
        {
            if (!resolved)
            {
                Resolve();
            }
            if (unavailable)
            {
                return false;
            }

            try
            {
                object manager = pUIManagerInstance.GetValue(null, null);
                // A null manager or overlay, as before the UI exists or after it is destroyed,
                // counts as no loading screen rather than an error.
                if (IsMissing(manager))
                {
                    return false;
                }
                object overlay = fLoadingOverlay.GetValue(manager);
                if (IsMissing(overlay))
                {
                    return false;
                }
                return shownValue.Equals(fOverlayState.GetValue(overlay));
            }
            catch (System.Exception ex)
            {
                // Unwraps TargetInvocationException so the warning names the exception thrown
                // inside the game's getter.
                System.Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                MarkUnavailable(cause.GetType().Name + ": " + cause.Message);
                return false;
            }
        }

        private static bool IsMissing(object value)
        {
            // Also treats a destroyed Unity object as missing, since its reference is still
            // non-null in plain C#.
            return value == null || (value is Object unityObject && unityObject == null);
        }

        private static void Resolve()
        {
            resolved = true;

            System.Type uiManagerType = AccessTools.TypeByName("PerfectRandom.Sulfur.Core.UI.UIManager");
            System.Type loadingOverlayType = AccessTools.TypeByName("PerfectRandom.Sulfur.Core.UI.LoadingOverlay");
            System.Type uiStateType = AccessTools.TypeByName("PerfectRandom.Sulfur.Core.UI.UIState");
            if (uiManagerType == null || loadingOverlayType == null || uiStateType == null || !uiStateType.IsEnum)
            {
                MarkUnavailable("UIManager / LoadingOverlay / UIState type not found");
                return;
            }

            pUIManagerInstance = AccessTools.Property(uiManagerType, "Instance");
            fLoadingOverlay = AccessTools.Field(uiManagerType, "loadingOverlay");
            fOverlayState = AccessTools.Field(loadingOverlayType, "state");
            if (pUIManagerInstance == null || fLoadingOverlay == null || fOverlayState == null || fOverlayState.FieldType != uiStateType)
            {
                MarkUnavailable("UIManager.Instance / UIManager.loadingOverlay / LoadingOverlay.state not found");
                return;
            }

            try
            {
                // Enum.Parse throws ArgumentException when UIState has no member named Shown.
                shownValue = System.Enum.Parse(uiStateType, "Shown");
            }
            catch (System.ArgumentException)
            {
                MarkUnavailable("UIState.Shown not found");
            }
        }

        /// <summary>
        /// Has no guard of its own, but each caller returns right after it and later IsShown calls
        /// stop at the unavailable check, so it logs at most once.
        /// </summary>
        private static void MarkUnavailable(string reason)
        {
            unavailable = true;
            Plugin.Log?.LogWarning("Dash HUD: cannot read the loading screen state (" + reason + "); the HUD is not hidden while loading.");
        }
    }
}
