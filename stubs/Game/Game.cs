// Stand-in for the game's own code (Assembly-CSharp), which can't run here: only the classes and members
// that src/DashHudLayout.cs and src/LoadingScreenState.cs look up by reflection, and what sets them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PerfectRandom.Sulfur.Core
{
    public class CanvasManager : MonoBehaviour
    {
        public static CanvasManager Instance { get; private set; }

        public CanvasScaler canvasScaler;

        private void Awake()
        {
            Instance = this;
        }
    }

    public class AsyncAssetLoading : MonoBehaviour
    {
        public static AsyncAssetLoading Instance { get; private set; }

        // The game's settings by name.
        public Dictionary<string, PlayerSetting> settings = new Dictionary<string, PlayerSetting>();

        private void Awake()
        {
            Instance = this;
        }

        public PlayerSetting GetSetting(string name)
        {
            settings.TryGetValue(name, out PlayerSetting setting);
            return setting;
        }
    }

    public class PlayerSetting : ScriptableObject
    {
        public object currentValue { get; set; }
    }
}

namespace PerfectRandom.Sulfur.Core.UI
{
    public enum UIState
    {
        Hidden,
        Shown,
    }

    public class LoadingOverlay : MonoBehaviour
    {
        public UIState state;
    }

    public class UIManager : MonoBehaviour
    {
        public static UIManager Instance { get; private set; }

        public LoadingOverlay loadingOverlay;

        private void Awake()
        {
            Instance = this;
        }
    }
}
