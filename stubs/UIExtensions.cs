// Stand-in for UI Extensions' UI_Knob: a dial that holds a value and turns with it.
using UnityEngine;

namespace UnityEngine.UI.Extensions;

public class UI_Knob : Behaviour
{
    public float KnobValue;

    public void SetKnobValue(float value)
    {
        KnobValue = value;
        transform.localRotation = Quaternion.Euler(0, 0, value * 360);
    }
}
