/*
 * Drives the example end to end: each test loads a scene with Program.Load, plays frames with
 * Program.Play, and checks the engine's shared static state. Load clears the scene, but
 * PhotonNetwork's rooms and CurrentRoom, Time.time, Input and the engine's touching set carry over
 * between tests. With frames fixed at 0.02 s, frame counts stand for time: 50 frames are one
 * second.
 */
using Photon.Pun;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// A test a job, through the example's layout; the engine is static, so one class.
public class GameTests
{
    static PlayerController Level()
    {
        Program.Load(1);
        // 60 frames is 1.2 s, after which each caller expects the player to be spawned.
        Program.Play("60");
        return Object.FindObjectOfType<PlayerController>();
    }

    static object Parameter(PlayerController player, string name) => player.GetComponent<Animator>().parameters[name];

    [Fact]
    public void MenuCreatesTheRoomForTheFirstPlayerAndJoinsItForTheSecond()
    {
        Program.Load(0);
        Program.Play("1");
        Assert.NotNull(Object.FindObjectOfType<Manager>());
        // The room made by the first load is still in PhotonNetwork's static dictionary, so this
        // menu joins it, counting two players, and the menu is expected to stay.
        Program.Load(0);
        Program.Play("1");
        Assert.Equal(2, PhotonNetwork.CurrentRoom.PlayerCount);
        Assert.NotNull(Object.FindObjectOfType<MainMenu>());
        Program.Load(1);
        Program.Play("260");
        Assert.Empty(Object.FindObjectsOfType<EnemyAI>());
        // Clears the room so that IsMasterClient is true again for later tests; the room itself
        // stays in the dictionary.
        PhotonNetwork.CurrentRoom = null;
    }

    [Fact]
    public void LevelSpawnsMyPlayerThenThreeEnemiesEveryFiveSeconds()
    {
        PlayerController player = Level();
        Assert.Equal(2, player.transform.parent.position.y);
        Program.Play("200");
        Assert.Equal(3, Object.FindObjectsOfType<EnemyAI>().Length);
    }

    [Fact]
    public void PlayerFallsToTheGroundWalksAndSprintsFaster()
    {
        PlayerController player = Level();
        Assert.Equal(0, player.transform.position.y);
        Program.Play("25 D");
        float walked = -player.transform.position.x;
        Program.Play("25 D LeftShift");
        // The total -x covers both legs. So a total above 2.5 times walked means the sprinting leg
        // went more than 1.5 times as far as the walking leg.
        Assert.True(walked > 1 && -player.transform.position.x > 2.5f * walked);
    }

    [Theory]
    [InlineData("Space", "Rolling")]
    [InlineData("E", "Dash")]
    public void RollAndDashEndWithTheirClipsEvents(string key, string clip)
    {
        PlayerController player = Level();
        Program.Play($"1 {key} W");
        Assert.Equal(true, Parameter(player, clip));
        // 30 frames are 0.6 s, longer than the 0.5 s Rolling and 0.3 s Dash clips, so each clip
        // has ended and its event has run.
        Program.Play("30 W");
        Assert.Equal(false, Parameter(player, clip));
    }

    [Fact]
    public void LightAttackFacesTheMouseLungesAndCombosOneTwoThreeOne()
    {
        PlayerController player = Level();
        // Camera.WorldToScreenPoint gives eye.x minus world x, so a mouse at screen x = 3 lies
        // toward world -x, and the player is expected to face that way.
        Program.Play("1 Mouse0 @3,0");
        Assert.Equal("Sword", player.sword.tag);
        Program.Play("24");
        Assert.Equal(-1, player.transform.forward.x, 2);
        Assert.True(player.transform.position.x < -0.5f);
        Assert.Equal("Player", player.sword.tag);
        // Clicks one frame apart carry the combo on to 2, then 3, then back round to 1. The
        // 35-frame wait lets it lapse, so the next click starts again at 1.
        foreach ((string wait, int stage) in new[] { ("1", 2), ("1", 3), ("1", 1), ("35", 1) })
        {
            Program.Play(wait);
            Program.Play("1 Mouse0");
            Assert.Equal(stage, Parameter(player, "AttackStage"));
            Program.Play("23");
        }
    }

    [Fact]
    public void RestartPutsThePlayerBackAndItFalls()
    {
        PlayerController player = Level();
        Program.Play("1 R");
        Assert.Equal(5, player.transform.position.z);
        Assert.Equal("Main", player.GetComponent<Animator>().state);
        Program.Play("100");
        Assert.Equal(0, player.transform.position.y);
    }

    [Fact]
    public void RunningIntoBodiesPushesThemUnlessKinematic()
    {
        Level();
        Program.Play("30 D");
        Assert.True(Object.FindObjectOfType<Rigidbody>().velocity.x < -1);
        CharacterController mover = new GameObject().AddComponent<CharacterController>();
        mover.gameObject.AddComponent<RigidCollision>();
        Rigidbody box = new GameObject().AddComponent<Rigidbody>();
        box.gameObject.AddComponent<Collider>();
        mover.Move(new Vector3(0.1f, 0, 0));
        box.isKinematic = true;
        mover.Move(new Vector3(0.1f, 0, 0));
        Assert.Equal(0.7f, box.velocity.x, 3);
    }

    [Fact]
    public void CameraFollowsMineMoreSlowlyWhileSprintingAndOthersTurnOff()
    {
        PlayerController player = Level();
        Transform camera = player.transform.parent.GetChild(0);
        Program.Play("50 D");
        Assert.True(camera.position.x - player.transform.position.x < 1);
        Program.Play("50 D LeftShift");
        Assert.True(camera.position.x - player.transform.position.x > 3);
        // Built straight from the factory rather than through Instantiate, so its
        // PhotonView.IsMine stays false.
        GameObject other = PhotonNetwork.prefabs["Player"]();
        Program.Play("2");
        Assert.False(other.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void EnemiesChaseThePlayer()
    {
        Level();
        GameObject enemy = PhotonNetwork.Instantiate("Enemy", new Vector3(10, 0, 0), default);
        Program.Play("50");
        // NavMeshAgent moves 3.5 × 0.02 = 0.07 a frame, so 50 frames carry the enemy from x = 10
        // to 6.5, still short of the player near x = 0.
        Assert.Equal(6.5f, enemy.transform.position.x, 1);
    }

    [Fact]
    public void SwordHitsTurnAnEnemyMagentaThenYellowThenDestroyIt()
    {
        PlayerController player = Level();
        GameObject enemy = PhotonNetwork.Instantiate("Enemy", player.transform.position, default);
        Material material = enemy.GetComponent<Renderer>().material;
        Program.Play("1");
        foreach (Color colour in new[] { Color.white, Color.magenta, Color.yellow, Color.yellow })
        {
            Assert.Equal(colour, material.color);
            // Moving the enemy away for the click frame breaks the overlap, so putting it back
            // gives a fresh OnTriggerEnter; the engine reports only pairs that were not touching
            // the frame before.
            enemy.transform.position = new(10, 0, 0);
            Program.Play("1 Mouse0");
            enemy.transform.position = player.transform.position;
            Program.Play("25");
        }
        Assert.Empty(Object.FindObjectsOfType<EnemyAI>());
    }
}
