// Stand-in for TextMesh Pro's input field: it holds the text that a player typed.
using UnityEngine;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
