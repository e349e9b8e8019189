// Stand-in for Unity's UI (UnityEngine.UI, no registry serves it): the widgets' state only;
// the host draws nothing and presses a button by calling its onClick.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Action onClick;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
    }
}
