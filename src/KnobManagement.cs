/*
 * Shows the knob's value in a text label every frame, and lets an input field set the knob.
 */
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
        // If the text does not parse as a float, the knob is left unchanged.
        if (float.TryParse(SetKnobValue.text, out float value))
            Knob.SetKnobValue(value);
    }

    void Update()
    {
        KnobValue.text = Knob.KnobValue.ToString();
    }
}
