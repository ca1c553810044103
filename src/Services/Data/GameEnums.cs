/// <summary>
/// What a UFO wheel segment or a continue gives: a free power, gems, or double gems for some
/// minutes. The names go lower-cased into analytics events, so they keep this spelling.
/// </summary>
public enum UFOReward
{
    Shuffle,
    Remove,
    Renew,
    Rewind,
    Upgrade,
    Swap,
    gem_30,
    gem_40,
    gem_50,
    gem_1000,
    gem_1500,
    gem_2000,
    gem2_3m,
    gem2_10m,
    gem2_30m,
    // the wheel's smallest gem reward, under the name the wheel's gem checks use
    coin = gem_30,
}

/// <summary>
/// The bonus rule of an elimination round; GameUtils.BonusText gives each rank's text.
/// </summary>
public enum EliminationBonus
{
    A,
    B,
    C,
    D,
    E,
}
