// Stand-in for Unity's UnityEngine.TextCore.FaceInfo (the font metrics that TextMeshPro's font asset
// carries) and for TMP_FontAsset.faceInfo.
namespace UnityEngine.TextCore
{
    public struct FaceInfo
    {
        public float pointSize { get; set; }
        public float lineHeight { get; set; }
    }
}
