using System;

/// <summary>
/// One action of the key-rain warm-up and whether its spheres may spawn.
/// </summary>
[Serializable]
public struct KeyCoordinationKeySpawn
{
    public KeyAction keyAction;
    public bool spawn;

    public KeyCoordinationKeySpawn(KeyAction keyAction, bool spawn)
    {
        this.keyAction = keyAction;
        this.spawn = spawn;
    }
}
