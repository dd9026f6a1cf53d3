// Stand-in for the TextMeshPro package (TMPro): a text graphic and an input field.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public class TextMeshProUGUI : Graphic
{
    public string text = "";
}

public class TMP_InputField : Behaviour
{
    public string text = "";
}
