using UnityEngine;

// Note: a visual effect shown on an actor while it is under a crowd control.
public abstract class CCVfx : MonoBehaviour
{
    public abstract void Play(Actor owner);

    public abstract void StopAndFade();
}
