// Stand-in for the Unity UI components that the project wires: plain state, which the host prints.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Animation : Behaviour
    {
        public bool Play()
        {
            Debug.Log("Animation.Play " + name);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Dropdown : MonoBehaviour
    {
        public List<OptionData> options = new List<OptionData>();
        public int value;

        /// <summary>
        /// Does nothing here, while Unity's Hide closes the dropdown's open list.
        /// </summary>
        public void Hide() { }

        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }
    }
}
