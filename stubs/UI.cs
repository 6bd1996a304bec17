// Stand-in for Unity's UI classes (not Unity's code): images, texts and buttons, with the members
// the game's scripts call. Nothing is drawn; the host prints what is on screen.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public Color color = new Color(1, 1, 1);
    }

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = new Color(0, 0, 0);
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke()
            {
                foreach (Action call in listeners.ToArray()) call();
            }
        }

        /// <summary>A copy gets its own, empty, onClick.</summary>
        internal override Component Copy()
        {
            Button b = (Button)base.Copy();
            b.onClick = new ButtonClickedEvent();
            return b;
        }
    }
}
