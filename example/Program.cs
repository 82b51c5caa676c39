// The start, in the Unity editor's and engine's place: lays out the scenes and prefabs, then plays input lines.
using System;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the game with no window: Main loads scene 0, then each line of standard input plays frames
/// through Engine.Frame, and Print shows the state after them. The tests call Load and Play
/// directly.
/// </summary>
public static class Program
{
    /// <summary>
    /// Kept between lines, so a line with no @ part leaves the mouse where the last line put it.
    /// </summary>
    static Vector3 mouse;

    public static void Main()
    {
        Load(0);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                Play(line);
                Print();
            }
            catch (Exception e) when (e is FormatException or ArgumentException or IndexOutOfRangeException)
            {
                // Every parse in Play happens before its first frame, so a rejected line plays no
                // frames and the loop goes on to the next line. A line is rejected for an unknown
                // key, a bad number, a missing coordinate, or an empty line, where words[0] is out
                // of range.
                Console.WriteLine("Input: N KEY... [@X,Y]");
            }
        }
    }

    public static void Load(int scene)
    {
        // Index 0 is the menu and index 1 the level; LoadScene clears the scene before it runs the
        // chosen action.
        SceneManager.scenes = new Action[] { () => new GameObject().AddComponent<MainMenu>(), Level };
        // Factories keyed by the names that Level hands to Manager; PhotonNetwork.Instantiate
        // calls them.
        PhotonNetwork.prefabs["Player"] = Player;
        PhotonNetwork.prefabs["Enemy"] = Enemy;
        SceneManager.LoadScene(scene);
    }

    // `N KEY... [@X,Y]`: N frames holding the keys, the mouse at screen (X, Y).
    public static void Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The same key set goes to every frame, so the keys stay held for all N frames.
        // Engine.Frame counts a key as pressed only on a frame where it was not held before. So "3
        // Space" presses Space in frame one and holds it in frames two and three, and gives no
        // press at all if the line before also held Space.
        var keys = words.Skip(1).Where(w => w[0] != '@').Select(w => Enum.Parse<KeyCode>(w, true)).ToHashSet();
        foreach (string[] at in words.Where(w => w[0] == '@').Select(w => w[1..].Split(',')))
            mouse = new(float.Parse(at[0]), float.Parse(at[1]), 0);
        for (int frames = int.Parse(words[0]); frames > 0; frames--) Engine.Frame(keys, mouse);
    }

    static void Level()
    {
        Manager manager = new GameObject().AddComponent<Manager>();
        manager.player_prefab = "Player";
        manager.enemy = "Enemy";
        manager.spawn_point = new GameObject().transform;
        manager.spawn_point.position = new(0, 2, 0);
        Rigidbody crate = new GameObject().AddComponent<Rigidbody>();
        crate.gameObject.AddComponent<Collider>();
        crate.transform.position = new(-3, 0, 0);
    }

    static GameObject Player()
    {
        // The camera view is parented first, so it is child 0 of the root, which Print and the
        // tests read with GetChild(0). The body is child 1 and holds the PlayerController, with
        // the sword under it.
        GameObject root = new(), view = new(), body = new(), sword = new();
        root.AddComponent<PhotonView>();
        view.transform.SetParent(root.transform);
        view.AddComponent<Camera>();
        Inspect(view.AddComponent<CameraController>(), ("offset", new Vector3(0, 10, 0)), ("lerpSpeeds", new Vector2(0.5f, 0.1f)), ("smoothSpeed", 0.2f));
        body.transform.SetParent(root.transform);
        body.AddComponent<CharacterController>();
        Animator animator = body.AddComponent<Animator>();
        animator.clips["Rolling"] = (0.5f, "StopRoll");
        animator.clips["Dash"] = (0.3f, "StopDash");
        animator.clips["Attacking"] = (0.4f, "FinishAttackLight");
        Inspect(body.AddComponent<PlayerController>(), ("animator", animator), ("attackDash", 30f), ("attackDashLength", 0.2f), ("sword", sword));
        sword.transform.SetParent(body.transform);
        sword.AddComponent<Collider>().isTrigger = true;
        return root;
    }

    static GameObject Enemy()
    {
        GameObject enemy = new();
        enemy.AddComponent<PhotonView>();
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<Renderer>();
        enemy.AddComponent<Collider>().isTrigger = true;
        enemy.AddComponent<EnemyAI>();
        return enemy;
    }

    // Sets fields, private [SerializeField] ones too, as Unity's serializer does.
    static void Inspect(object component, params (string field, object value)[] values)
    {
        foreach (var (field, value) in values)
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }

    static void Print()
    {
        Console.WriteLine($"t={Time.time:F2}");
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        if (player != null)
        {
            Animator animator = player.GetComponent<Animator>();
            string parameters = string.Join(" ", animator.parameters.Select(p => $"{p.Key}={(p.Value is float f ? f.ToString("F2") : p.Value)}"));
            Console.WriteLine($"  player {player.transform.position} facing {player.transform.forward} {parameters} state={animator.state} sword={player.sword.tag} camera {player.transform.parent.GetChild(0).position}");
        }
        foreach (EnemyAI enemy in Object.FindObjectsOfType<EnemyAI>())
            Console.WriteLine($"  enemy {enemy.transform.position} {Name(enemy.GetComponent<Renderer>().material.color)}");
        foreach (Rigidbody crate in Object.FindObjectsOfType<Rigidbody>())
            Console.WriteLine($"  crate {crate.transform.position}");
    }

    /// <summary>
    /// Colours are compared exactly; any colour but these three prints as white.
    /// </summary>
    static string Name(Color color) => color == Color.magenta ? "magenta" : color == Color.yellow ? "yellow" : color == Color.red ? "red" : "white";
}
