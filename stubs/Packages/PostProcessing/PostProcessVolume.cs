// Stand-in for Unity's Post Processing Stack v2: a volume of screen effects; switched on and off, it draws nothing.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
    }
}
