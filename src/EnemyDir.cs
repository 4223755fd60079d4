/// <summary>
/// Enemy facing, in the order of GameManager.GetDirectionIndex (8, "other", has no member).
/// </summary>
public enum EnemyDir
{
    TOP = 0,
    TOP_RIGHT = 1,
    RIGHT = 2,
    BOTTOM_RIGHT = 3,
    BOTTOM = 4,
    BOTTOM_LEFT = 5,
    LEFT = 6,
    TOP_LEFT = 7
}
