using System.Linq;
using SA1;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void RunsRightWithTheRunAnimationAndStopsAtAWall()
    {
        var scene = new Scene();
        scene.Ground();
        scene.Box("Wall", 4, 1, 1, 2);
        Player player = scene.Player();
        scene.Play(5);
        Assert.Equal(0.5f, player.transform.position.y, 2);
        scene.Hold(KeyCode.RightArrow, 2f);
        Assert.Equal(3.5f - 0.4f, player.transform.position.x, 1);
        Assert.False(player.GetComponent<SpriteRenderer>().flipX);

        scene.Hold(KeyCode.LeftArrow, 0.3f);
        Assert.True(player.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(Animator.StringToHash("player_run"), player.GetComponent<Animator>().currentState);
        scene.Run(1f);
        Assert.Equal(Animator.StringToHash("player_idle"), player.GetComponent<Animator>().currentState);
    }
}
