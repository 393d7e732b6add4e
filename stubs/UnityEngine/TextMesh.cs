// Stand-in for UnityEngine.TextMesh: no screen, so the text it would show is logged with the object's name.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        string m_text = "";

        public string text
        {
            get { return m_text; }
            set { if (value == m_text) return; m_text = value; Debug.Log(name + ": " + value); }
        }
    }
}
