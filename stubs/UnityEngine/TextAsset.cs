// Stand-in for Unity's TextAsset: a text file asset (bundle metadata).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; set; } = "";
    }
}
