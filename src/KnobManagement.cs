using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class KnobManagement : MonoBehaviour
{
    public Text KnobValue;
    public InputField SetKnobValue;
    public UI_Knob Knob;

    public void UpdateKnobValue()
    {
        // float.Parse throws FormatException on empty or non-numeric text.
        Knob.SetKnobValue(float.Parse(SetKnobValue.text));
    }

    void Update()
    {
        // Mirrors the knob value into the label every frame.
        KnobValue.text = Knob.KnobValue.ToString();
    }
}
