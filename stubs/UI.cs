// Stand-in for the Unity engine's UnityEngine.UI, not Unity's code: a Text holds its text.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}
