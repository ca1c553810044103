/*
 * Binds one debug slider row to a float through a getter and a setter. Dragging the slider or the
 * dragger area, or submitting the exact, from or to input field, moves a single value that is kept
 * inside a from–to range, and that range widens whenever the value falls outside it. Init must run
 * first, because it sets the range, the display format and the setter that the other handlers
 * call. A slider change maps its 0–1 position onto the range and, when the value differs at the
 * chosen number of decimals, writes it through the setter. Text submissions update the value or a
 * bound and then reposition the slider.
 */
using System;
using UnityEngine;

public class DebugUISliderItem : MonoBehaviour
{
    #region 2d components
    public UILabel lbl_name;
    public UIInput input_exact;
    public UIInput input_from;
    public UIInput input_to;
    public UIWidget dragger;
    #endregion

    #region monos
    public UISlider slider;
    public UIEventTrigger trigger;
    #endregion

    #region vars
    float f_exact = 0;
    float f_from = 0;
    float f_to = 0;
    /// <summary>
    /// Fraction of the slider's 0–1 range covered by dragging across the full dragger width; at
    /// 0.5, a full-width drag covers half the range.
    /// </summary>
    public float f_dragDelta = 0.5f;

    #endregion
    #region function pointers
    Func<float> getter;
    Action<float> setter;
    #endregion
    private string s_format;
    private int i_decimalPlaces = 2;

    public void Init(string _name, Func<float> _getter, Action<float> _setter, float _val_from, float _val_to, int _i_decimalPlaces = 2)
    {
        // Clearing the event lists first lets Init run again on the same row without stacking
        // duplicate handlers.
        slider.onChange.Clear();
        trigger.onDrag.Clear();
        input_from.onSubmit.Clear();
        input_to.onSubmit.Clear();
        input_exact.onSubmit.Clear();

        lbl_name.text = _name;
        f_exact = _getter();

        f_from = _val_from;
        f_to = _val_to;
        i_decimalPlaces = _i_decimalPlaces;
        // With two places this builds "0.##", so 3.456 shows as 3.46 and 3.5 shows as 3.5; zero
        // places uses "N0", a rounded whole number with group separators.
        if (_i_decimalPlaces > 0)
        {
            s_format = "0.";
            for (int i = 0; i < _i_decimalPlaces; i++)
            {
                s_format += "#";
            }
        }
        else
        {
            s_format = "N0";
        }
        input_from.value = f_from.ToString(s_format);
        input_to.value = f_to.ToString(s_format);
        input_exact.value = f_exact.ToString(s_format);

        // Passing the value just read makes the change test in UpdateExactValue false, so the
        // setter, which is only assigned at the end of Init, is not reached; the call only widens
        // the range to include that value.
        UpdateExactValue(f_exact, true);
        UpdateSlider();

        //Add Actions
        slider.onChange.Add(new EventDelegate(UpdateExactValue_Slider));
        trigger.onDrag.Add(new EventDelegate(Drag));
        input_from.onSubmit.Add(new EventDelegate(Submit_From));
        input_to.onSubmit.Add(new EventDelegate(Submit_To));
        input_exact.onSubmit.Add(new EventDelegate(Submit_Exact));

        getter = _getter;
        setter = _setter;
    }

    public void UpdateExactValue_Slider()
    {
        UpdateExactValue(Mathf.Lerp(f_from, f_to, slider.value));
    }

    /// <summary>
    /// Widens f_from or f_to to include _f, then accepts _f only if it differs at i_decimalPlaces.
    /// With two places, going from 1.234 to 1.236 compares 123 with 124 and updates, while 1.231
    /// also rounds to 123 and is dropped. With _callback the new value goes to the setter;
    /// otherwise only the slider is moved.
    /// </summary>
    public void UpdateExactValue(float _f, bool _callback = true)
    {
        if (_f < f_from)
        {
            f_from = _f;
        }
        if (_f > f_to)
        {
            f_to = _f;
        }
        input_from.value = f_from.ToString(s_format);
        input_to.value = f_to.ToString(s_format);

        if (_f != f_exact &&
            Ixnonia.Utils.RoundToInt(_f * Mathf.Pow(10, i_decimalPlaces)) != Ixnonia.Utils.RoundToInt(f_exact * Mathf.Pow(10, i_decimalPlaces)))
        {
            f_exact = _f;
            input_exact.value = f_exact.ToString(s_format);

            if (_callback)
            {
                setter(f_exact);
            }
            else
            {
                slider.value = (f_exact - f_from) / (f_to - f_from);
            }
        }
    }

    /// <summary>
    /// Maps f_exact onto 0–1 within the range: with a range of 0–100, a value of 25 gives 0.25.
    /// </summary>
    public void UpdateSlider()
    {
        slider.value = (f_exact - f_from) / (f_to - f_from);
    }

    /* 
     * handlers 
     */
    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }

    public void Submit_Exact()
    {
        float x_temp = 0;
        if (float.TryParse(input_exact.value, out x_temp))
        {
            UpdateExactValue(x_temp);
            UpdateSlider();
        }
    }

    public void Submit_From()
    {
        float x_temp = 0;
        if (float.TryParse(input_from.value, out x_temp))
        {
            f_from = x_temp;
            // Re-running UpdateExactValue with the current value pulls a bound back out if it was
            // set past that value: with a range of 0–100 and a value of 40, entering 50 as the
            // lower bound leaves it at 40.
            UpdateExactValue(f_exact);
            UpdateSlider();
        }
    }

    public void Submit_To()
    {
        float x_temp = 0;
        if (float.TryParse(input_to.value, out x_temp))
        {
            f_to = x_temp;
            UpdateExactValue(f_exact);
            UpdateSlider();
        }
    }

    public void Drag()
    {
        // Horizontal touch movement is divided by the dragger width, scaled by f_dragDelta, added
        // to the slider position and clamped to 0–1.
        slider.value = Mathf.Clamp01(slider.value + UICamera.currentTouch.delta.x / dragger.width * f_dragDelta);
    }

    /* 
     * unity callbacks 
     */

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        addListeners();
    }

    void OnDestroy()
    {
        removeListeners();
    }

    // Update is called once per frame
    void Update()
    {

    }


    //debug
    float _f_d = 0;
    [ContextMenu("Debug")]
    void d_debug()
    {
        // Context-menu test that binds the row to a local field over 0–100 with two decimals and
        // logs each value the setter receives.
        Init("Test", () => _f_d, _x => { _f_d = _x; Debug.LogError(_f_d); }, 0, 100, 2);
    }
}
