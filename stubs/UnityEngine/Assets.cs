// Stand-in for Unity's asset types: a loaded asset is a plain object named after its file (only TextAsset holds data).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public class Material : Object
    {
    }
}
