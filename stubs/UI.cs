// Stand-in for Unity's UI package (UnityEngine.UI): the widgets that the game's scripts read and set.
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : Behaviour
{
    public Color color = Color.white;
}

public class Text : Graphic
{
    public string text = "";
}

public class Image : Graphic
{
    public Sprite sprite;
    public float fillAmount = 1;

    // Sizing to the sprite is the renderer's part; nothing here draws.
    public void SetNativeSize()
    {
    }
}

public class Shadow : Behaviour
{
}

public class Button : Behaviour
{
    public UnityEvent onClick = new UnityEvent();
}

public class InputField : Behaviour
{
    public string text = "";
}

public class Toggle : Behaviour
{
    public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
    private bool _isOn;

    public bool isOn
    {
        get => _isOn;
        set
        {
            if (_isOn == value)
            {
                return;
            }

            _isOn = value;
            onValueChanged.Invoke(value);
        }
    }
}

public class Slider : Behaviour
{
    public float minValue, maxValue = 1;
    private float _value;

    public float value
    {
        get => _value;
        set => _value = Mathf.Clamp(value, minValue, maxValue);
    }
}
