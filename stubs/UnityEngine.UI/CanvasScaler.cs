// Stand-in for Unity's UnityEngine.UI assembly: only CanvasScaler, empty, since the Canvas on its
// GameObject holds the scale that the mod reads.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
    }
}
