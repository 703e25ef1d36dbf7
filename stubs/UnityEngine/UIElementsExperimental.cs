// Stand-in for Unity's UnityEngine.UIElements.Experimental namespace, which a game file imports without using anything
// from it; Easing is here so that the namespace exists.
namespace UnityEngine.UIElements.Experimental
{
    public static class Easing
    {
        public static float Linear(float t) => t;
    }
}
