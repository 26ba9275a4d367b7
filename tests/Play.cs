using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as example/ does and holds keys a frame at a time.</summary>
static class Play
{
    public static readonly List<string> Sounds = new List<string>();
    public static MasterControllerScript Master => GameObject.Find("MasterController").GetComponent<MasterControllerScript>();
    public static PlayerController Player => GameObject.Find("TestMans").GetComponent<PlayerController>();

    /// <summary>Loads the scene; unless title is set, Space ends the title screen and the player lands.</summary>
    public static MasterControllerScript Start(int wave = 0, bool title = false, bool afk = false)
    {
        UnityEngine.Random.InitState(1);
        Host.Load(() => Scene.Build(wave, afk));
        Sounds.Clear();
        if (!title) Hold(0.05f, KeyCode.Space);
        Hold(1);
        return Master;
    }

    public static void Hold(float seconds, params KeyCode[] keys)
    {
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Frame(keys);
    }

    public static bool Until(Func<bool> done, float seconds, params KeyCode[] keys)
    {
        for (int i = (int)(seconds * 60); i > 0 && !done(); i--) Frame(keys);
        return done();
    }

    static void Frame(KeyCode[] keys)
    {
        Host.Frame(keys);
        Sounds.AddRange(Host.Sounds);
    }

    public static GameObject Place(string prefab, float x, float y) => Place((GameObject)Resources.Load(prefab), x, y);

    public static GameObject Place(GameObject prefab, float x, float y)
    {
        var go = UnityEngine.Object.Instantiate(prefab);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>Frees the ally in a cage placed beside the player and waits until it is attached.</summary>
    public static AllyController Free(string cage)
    {
        var script = Place(cage, -2, -2.5f).GetComponent<CageScript>();
        var ally = script.AllyTrappedInMe.GetComponent<AllyController>();
        Hold(0.05f);
        script.TakeDamage(1f);
        Until(() => ally.CurrentState == AllyController.AllyState.attached, 3);
        return ally;
    }

    public static List<T> All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().ToList();

    public static bool Named(string name) => All<GameObject>().Any(g => g.name == name);
}
