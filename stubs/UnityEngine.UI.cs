// Stand-in for Unity's UI package (UnityEngine.UI): the text and button components the game's
// scripts call, holding their state for the host to show. Not Unity's code.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    /// <summary>The host taps it by calling the GameFace handler of the button's name.</summary>
    public class Button : Behaviour { }
}
