using UnityEngine;
using Xunit;

public class DirectionTests
{
    [Fact]
    public void ForceConvertVector_SnapsDiagonalsToTheIsometricDirections()
    {
        // A true diagonal matches PreDirections exactly and maps to the squashed isometric one.
        Assert.Equal(GameManager.Directions[1], GameManager.ForceConvertVector(new Vector2(1, 1)));
        Assert.Equal(GameManager.Directions[5], GameManager.ForceConvertVector(new Vector2(-3, -3)));
        // An isometric direction is an exact match too, tested before the sectors.
        for (int i = 0; i < 8; i++)
            Assert.Equal(GameManager.Directions[i], GameManager.ForceConvertVector(GameManager.Directions[i]));
        // Inside a sector the vector takes the sector's first direction, clockwise from north.
        Assert.Equal(GameManager.Directions[0], GameManager.ForceConvertVector(new Vector2(0.3f, 1)));
        Assert.Equal(GameManager.Directions[2], GameManager.ForceConvertVector(new Vector2(1, -0.2f)));
        // The zero vector matches no sector and comes back unchanged.
        Assert.Equal(Vector2.zero, GameManager.ForceConvertVector(Vector2.zero));
    }

    [Fact]
    public void GetDirectionNext_StepsBothWaysAndWraps()
    {
        Assert.Equal(GameManager.Directions[3], GameManager.GetDirectionNext(new Vector2(1, 0)));
        Assert.Equal(GameManager.Directions[1], GameManager.GetDirectionNext(new Vector2(1, 0), -1));
        Assert.Equal(GameManager.Directions[7], GameManager.GetDirectionNext(new Vector2(0, 1), -1));
        Assert.Equal(GameManager.Directions[0], GameManager.GetDirectionNext(new Vector2(-1, 1), 1));
    }

    [Fact]
    public void GetDirectionIndex_FollowsTheTable()
    {
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(i, GameManager.GetDirectionIndex(GameManager.Directions[i]));
        }
        // An unsnapped vector is "other".
        Assert.Equal(8, GameManager.GetDirectionIndex(new Vector2(1, 1)));
    }
}
