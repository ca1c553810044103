/*
 * Pairs a UFOReward with float and int chance values; ToString forwards to the reward's own
 * ToString.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UFORewardChance
{
    public UFOReward reward;
    public float chance_show;
    public int chance_real;

    public override string ToString()
    {
        return reward.ToString();
    }
}
