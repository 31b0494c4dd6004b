/*
 * Empty MonoBehaviour whose only member is a no-op Main.
 */
#pragma warning disable 219
public class MapInfoHUD : UnityEngine.MonoBehaviour {
    public virtual void Main() {}
}
