/// <summary>
/// PlayerController's animation states.
/// </summary>
public enum State
{
    Stand,
    Idle,
    Jump,
    Walk,
    Push,
    Dead,
    Dance,
    Cry,
    SupportMove,
    SupportStand
}
