/*
 * Declares enums for bind and manifest kinds, plus a PlayAction callback that returns a float for
 * an action.
 */
namespace CyneTra
{
    public enum BindType
    {
        alone,
        follow,
        track
    }

    public enum ManifestType
    {
        resource,
        role,
        scene,
        effect,
        window
    }

    public delegate float PlayAction(TAction action, bool isPlay, params object[] args);
}
