// Stand-in for RenderHeads' AVPro Video: ApplyToMesh puts a player's picture on a mesh (the 360 dome); it keeps the
// texture offset it is given and draws nothing.
namespace RenderHeads.Media.AVProVideo
{
    using UnityEngine;

    public class ApplyToMesh : MonoBehaviour
    {
        public Vector2 Offset { get; set; } = Vector2.zero;
    }
}
