/// <summary>
/// Particle prefabs in the order of Particle_Manager.prefabParticle; each sits in pool slot 11 +
/// value, so BONUSLIGHT is slot 23.
/// </summary>
public enum PARTICLEEFFECT
{
    COMBOBG,
    HIGHNUMBG,
    MISSIONBG,
    GETSTAR,
    BREAKVINE,
    BREAKLEAF,
    BREAKTILE,
    BREAKBUSH,
    BOMB,
    DYNAMITE,
    FLAG,
    BONUSBG,
    BONUSLIGHT,
    MERGE,
    BREAKDYNAMITE,
    STARGOLDBONUS,
}

/// <summary>
/// Effects the simulator asks for; sent as int and played as PARTICLEEFFECT.
/// </summary>
public enum ParticleID
{
    BOMB_MERGE = (int)PARTICLEEFFECT.BOMB,
    TIMEBOMB_MERGE = (int)PARTICLEEFFECT.BREAKDYNAMITE,
    TIMEBOMB_MIRYOCLEAR = (int)PARTICLEEFFECT.DYNAMITE,
    VINE_MERGE = (int)PARTICLEEFFECT.BREAKVINE,
}
