/// <summary>
/// What PlayerController's rays look for.
/// </summary>
public enum CollisionObject
{
    Floor,
    Wall,
    Push,
    Crush
}
