using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reward wheel: lays the rewards out round the wheel, spins it over a few seconds until the
/// chosen reward is under the pointer at the top, waits f_pendingFinishInterval and raises OnFinish.
/// </summary>
public class WheelController : MonoBehaviour
{
    public event Action OnFinish;

    /// <summary>
    /// Seconds between the wheel stopping and OnFinish.
    /// </summary>
    public float f_pendingFinishInterval = 1f;

    [Space(20)]
    public Transform trans_wheel;
    /// <summary>
    /// One icon and label per slot, laid out round the wheel at f_radius.
    /// </summary>
    public List<UISprite> l_spr_rewards = new List<UISprite>();
    public List<UILabel> l_lbl_rewards = new List<UILabel>();
    public float f_radius = 150f;
    /// <summary>
    /// Shows the reward that was won, where the gem trail starts.
    /// </summary>
    public UITexture tex_base_reward;
    public float f_spinDuration = 3f;
    public int i_turns = 4;

    int i_index;
    float f_segment;
    float f_from;
    float f_to;
    float f_time = -1f;
    float f_finishTimer = -1f;

    public void Init(List<UFOReward> _powers, List<float> _chances, int _index)
    {
        i_index = _index;
        f_segment = 360f / _powers.Count;
        f_time = -1f;
        f_finishTimer = -1f;
        trans_wheel.localEulerAngles = Vector3.zero;

        for (int i = 0; i < l_spr_rewards.Count; i++)
        {
            bool used = i < _powers.Count;
            l_spr_rewards[i].gameObject.SetActive(used);
            if (!used)
                continue;
            // Slot i sits i segments clockwise from the top.
            float a = -i * f_segment * Mathf.Deg2Rad;
            l_spr_rewards[i].transform.localPosition = new Vector3(-Mathf.Sin(a) * f_radius, Mathf.Cos(a) * f_radius, 0f);
            GameUtils.SetWidgetByUFOReward(l_spr_rewards[i], null, _powers[i], i < l_lbl_rewards.Count ? l_lbl_rewards[i] : null, ThemeController.Instance.s_theme);
        }
    }

    public void StartWheel()
    {
        f_from = trans_wheel.localEulerAngles.z;
        f_to = i_turns * 360f + i_index * f_segment;
        f_time = 0f;
    }

    void Update()
    {
        if (f_time >= 0f)
        {
            f_time += Time.deltaTime;
            float p = Mathf.Clamp01(f_time / f_spinDuration);
            // Ease out: fast at first, slowing onto the chosen slot.
            float e = 1f - (1f - p) * (1f - p) * (1f - p);
            trans_wheel.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(f_from, f_to, e));
            if (p >= 1f)
            {
                f_time = -1f;
                f_finishTimer = f_pendingFinishInterval;
            }
        }
        else if (f_finishTimer >= 0f)
        {
            f_finishTimer -= Time.deltaTime;
            if (f_finishTimer < 0f && OnFinish != null)
                OnFinish();
        }
    }
}
