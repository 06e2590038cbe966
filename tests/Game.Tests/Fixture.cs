// The one fixture: each test starts as a fresh start of the game would, with an empty data folder.
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    static readonly List<(FieldInfo field, object value)> statics = SnapshotStatics();

    protected GameTest()
    {
        Restart();
        EngineHost.PersistentDataPath = Directory.CreateTempSubdirectory("bear-test").FullName;
    }

    /// <summary>What a new start of the process gives: the game's statics as first loaded, an
    /// empty world, prefs and saves read again from the same data folder.</summary>
    protected static void Restart()
    {
        foreach (var (field, value) in statics) field.SetValue(null, Copy(value));
        EngineHost.Reset();
    }

    /// <summary>Loads a scene of the example host and runs its first frame.</summary>
    protected static void Load(string scene)
    {
        Scenes.RegisterAll();
        EngineHost.LoadFirstScene(scene);
        EngineHost.Step();
    }

    protected static GameObject Find(string path) => GameObject.Find(path);
    protected static string TextAt(string path) => Find(path).GetComponent<Text>().text;
    protected static void Click(string path) { EngineHost.Click(Find(path)); EngineHost.Step(); }

    protected static T Get<T>(object target, string name) => (T)Member(target.GetType(), name).GetValue(target);
    protected static void Set(object target, string name, object value) => Member(target.GetType(), name).SetValue(target, value);

    static FieldInfo Member(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    static List<(FieldInfo, object)> SnapshotStatics()
    {
        var list = new List<(FieldInfo, object)>();
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
        {
            if (t.ContainsGenericParameters) continue;
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) list.Add((f, Copy(f.GetValue(null))));
        }
        return list;
    }

    static object Copy(object value) => value switch
    {
        Array a => a.Clone(),
        IList or IDictionary => Activator.CreateInstance(value.GetType(), value),
        _ => value
    };
}
