/*
 * Covers the camera scripts and the area switchers. FollowTarget follows only rightwards within
 * clamped bounds and places edge colliders, while FollowTargetCastle follows both ways and drags
 * parallax layers. CameraSize, CameraSizeAspect and CameraPosAspect fit the camera to the screen.
 * The underground and cloud switchers move the player and swap the follow camera's bounds, and the
 * static SFXPlayer plays sounds. Expected values come from the orthographic size and the screen
 * aspect, so several asserts first compute the view's half width.
 */
using SA1;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CameraAndAreaTests
{
    [Fact]
    public void FollowTargetFollowsRightOnlyInsideItsBoundsAndPlacesItsEdges()
    {
        var scene = new Scene();
        scene.Ground(-20, 300);
        Player player = scene.Player(-5);
        scene.follow.cameraMax.position = new Vector3(30, 0, 0);
        scene.Play(2);
        // Half the view width is orthographic size 5 times a 16:9 aspect, about 8.889; the camera
        // starts with its left edge at -10 and its y at 5, and the edge colliders sit half a unit
        // outside the view.
        float half = 5f * 16f / 9f;
        Assert.Equal(-10 + half, scene.camera.transform.position.x, 3);
        Assert.Equal(5f, scene.camera.transform.position.y);
        Assert.Equal(-half - 0.5f, scene.follow.LeftCollider.offset.x, 3);
        Assert.Equal(half + 0.5f, scene.follow.RightCollider.offset.x, 3);

        player.transform.position = new Vector3(10, 0.5f, 0);
        Host.Step();
        // Moving right pulls the camera along, and moving back to 5 leaves it at 10.
        Assert.Equal(10f, scene.camera.transform.position.x, 3);
        player.transform.position = new Vector3(5, 0.5f, 0);
        Host.Step();
        Assert.Equal(10f, scene.camera.transform.position.x, 3);
        player.transform.position = new Vector3(100, 0.5f, 0);
        Host.Step();
        // A far move clamps the camera so that its right edge is at cameraMax x 30, putting its
        // centre at 30 - 8.889.
        Assert.Equal(30 - half, scene.camera.transform.position.x, 3);

        // The offset eases towards its target at cameraPanSpeed.
        scene.follow.SetCameraPosition(CameraPosition.Right);
        Host.Run(0.5f);
        Assert.Equal(-2.5f, scene.follow.currentOffset, 1);
        // With vertical scrolling on, the camera's y follows the player up to 7.
        scene.follow.scrollVertically = true;
        player.transform.position = new Vector3(15, 7, 0);
        Host.Step();
        Assert.Equal(7f, scene.camera.transform.position.y, 1);
    }

    [Fact]
    public void FollowTargetCastleFollowsBothWaysAndMovesItsParallaxLayers()
    {
        var scene = new Scene(bare: true);
        GameObject cam = scene.Add("Main Camera", 0, 5, "MainCamera", "Default");
        cam.AddComponent<Camera>().orthographicSize = 4;
        FollowTargetCastle follow = cam.AddComponent<FollowTargetCastle>();
        follow.target = scene.Add("Target", 20, 1).transform;
        follow.background_1 = scene.Add("Background", 0, 0);
        GameObject[] layers = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            layers[i] = scene.Add("Layer" + i, 0, 2 + i);
            layers[i].AddComponent<SpriteRenderer>().sprite = new Sprite(4, 2);
        }
        follow.paralax_a = layers[0];
        follow.paralax_b = layers[1];
        follow.paralax_c = layers[2];
        follow.paralax_d = layers[3];
        scene.Play(2);
        // Camera x follows the target to 20, but y holds at 4, the orthographic size, so the
        // bottom of the view is at 0; the background tracks the camera.
        Assert.Equal(new Vector3(20, 4, 0), cam.transform.position);
        Assert.Equal(new Vector3(20, 4, 0), follow.background_1.transform.position);
        // One wrap is 8 wide times 3: at x 20 the layer has drifted two thirds of the way.
        Assert.Equal(20f * 2 / 3, layers[0].transform.position.x, 3);
        // The neighbouring layers sit 3.99 to either side, and the fourth sits twice that to the
        // right.
        Assert.Equal(20f * 2 / 3 + 3.99f, layers[1].transform.position.x, 3);
        Assert.Equal(20f * 2 / 3 - 3.99f, layers[2].transform.position.x, 3);
        Assert.Equal(20f * 2 / 3 + 7.98f, layers[3].transform.position.x, 3);
        // Unlike FollowTarget, this camera follows the target back to the left.
        follow.target.position = new Vector3(2, 1, 0);
        Host.Step();
        Assert.Equal(2f, cam.transform.position.x);
    }

    [Theory]
    [InlineData(1280, 720, 3.6f, 3.84f)]
    [InlineData(1024, 768, 5f, 4f)]
    [InlineData(1000, 700, 5f, 5f)]
    public void CameraSizeAndAspectScriptsFitTheCameraToTheScreen(int width, int height, float bySize, float byAspect)
    {
        // bySize is the size from CameraSize alone, and byAspect is the size after
        // CameraSizeAspect with the size reset to 5; 1280×720 is 16:9, 1024×768 is 4:3, and
        // 1000×700 matches neither.
        var scene = new Scene(bare: true);
        Host.SetScreenSize(width, height);
        GameObject cam = scene.Add("Main Camera", 0, 5, "MainCamera", "Default");
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraSize>();
        scene.Play();
        Assert.Equal(bySize, cam.GetComponent<Camera>().orthographicSize);
        cam.GetComponent<Camera>().orthographicSize = 5f;
        GameObject other = scene.Add("Fit", 0, 0);
        other.AddComponent<CameraSizeAspect>();
        CameraPosAspect pos = other.AddComponent<CameraPosAspect>();
        pos.a16by9 = new Vector3(1, 2, -10);
        pos.a4by3 = new Vector3(3, 4, -10);
        scene.Play();
        Assert.Equal(byAspect, cam.GetComponent<Camera>().orthographicSize);
        // A matched aspect moves the camera to its preset; for 1000×700 it stays at its starting
        // point (0, 5, 0) with size 5.
        Vector3 expected = byAspect == 3.84f ? pos.a16by9 : byAspect == 4f ? pos.a4by3 : new Vector3(0, 5, 0);
        Assert.Equal(expected, cam.transform.position);
    }

    [Fact]
    public void AreaSwitchersMoveThePlayerAndSwapTheCameraBounds()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        GameObject areaGo = scene.Add("Underground", 0, 0);
        SwitchToUndergroundArea under = areaGo.AddComponent<SwitchToUndergroundArea>();
        under.player = player.gameObject;
        under.playerPosition = scene.Add("Below", 100, -20).transform;
        under.cameraMin = scene.Add("UMin", 90, -30).transform;
        under.cameraMax = scene.Add("UMax", 140, -30).transform;
        under.backgroundColor = new Color(0, 0, 0);
        under.activateItems = new[] { scene.Add("Item", 0, 0) };
        SwitchToCloudArea clouds = areaGo.AddComponent<SwitchToCloudArea>();
        clouds.player = player.gameObject;
        clouds.playerPosition = scene.Add("Cloud", 50, 15).transform;
        clouds.playerExitPosition = scene.Add("Exit", 70, 1).transform;
        clouds.cameraMin = scene.Add("CMin", 40, 12).transform;
        clouds.cameraMax = scene.Add("CMax", 80, 12).transform;
        scene.Play();
        // The item starts inactive and input starts blocked, so the switch can be seen to turn
        // both back on.
        under.activateItems[0].SetActive(false);
        player.ignoreInput = true;

        // The underground switch moves the player to its marker, replaces the follow camera's
        // bounds, sets a black background, restores input and activates the items.
        under.SwitchArea();
        Assert.Equal(new Vector3(100, -20, 0), player.transform.position);
        Assert.Same(under.cameraMin, scene.follow.cameraMin);
        Assert.Equal(0f, scene.camera.backgroundColor.r);
        Assert.False(player.ignoreInput);
        Assert.True(under.activateItems[0].activeSelf);

        // Entering the clouds moves the player and replaces the bounds; leaving through SwitchArea
        // moves the player to the exit marker and puts back the bounds in force on entry, here the
        // underground cameraMax.
        clouds.OnSwitchToArea();
        Assert.Equal(new Vector3(50, 15, 0), player.transform.position);
        Assert.Same(clouds.cameraMax, scene.follow.cameraMax);
        player.ignoreInput = true;
        clouds.SwitchArea();
        Assert.Equal(new Vector3(70, 1, 0), player.transform.position);
        Assert.Same(under.cameraMax, scene.follow.cameraMax);
        Assert.False(player.ignoreInput);
    }

    [Fact]
    public void SfxPlayerPlaysEffectsOnlyWithSfxOnAndForgetsTheOldScene()
    {
        var scene = new Scene();
        scene.Play();
        AudioClip clip = Scene.Clip("coin");
        // A null clip plays nothing, and with SFX off in the game data nothing more is played
        // either.
        SFXPlayer.Play(clip);
        SFXPlayer.Play(null, 1f);
        Assert.Equal(new[] { clip }, Host.PlayedClips);
        scene.state.gameData.SFX = false;
        SFXPlayer.Play(clip, 0.5f);
        Assert.Single(Host.PlayedClips);

        scene.state.gameData.SFX = true;
        // After loading another scene, playing still works and an SFXPlayer object exists again.
        SceneManager.LoadScene("Level_1_2");
        SFXPlayer.Play(clip);
        Assert.Equal(2, Host.PlayedClips.Count);
        Assert.NotNull(GameObject.Find("SFXPlayer"));
    }
}
