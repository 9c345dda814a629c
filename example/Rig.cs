/*
 * Builds placeholder scene content in code. MakeArt creates named empty materials for each colour
 * and registers a ground material per colour as a resource. Obj, Child, Box and Mesh create,
 * place, collide and render GameObjects. Fill walks a component's public instance fields by
 * reflection and gives each unset object, component, array or material field a generated child or
 * material. Fill's Child helper sends walls through Wall so they get their parts. SolidWall,
 * Cinematic and Elevator combine these helpers into the composite objects that the scene builders
 * reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

/// <summary>
/// What the scene files would hold: blank placeholder art (named empty materials, empty meshes) and
/// helpers to place objects. Filling a component gives each of its empty object fields a child of
/// its own, as a scene would.
/// </summary>
public static class Rig
{
    /// <summary>
    /// ColorNames, FxColors, Colors and RingColors all line up by index, 13 entries each: colour id
    /// 2 is "Yellow", FxColors[2], a Colors material named "Yellow" and a RingColors material named
    /// "Ring_Yellow".
    /// </summary>
    public static readonly string[] ColorNames =
        { "Red", "Orange", "Yellow", "Green", "Teal", "Blue", "Purple", "Pink", "White", "Grey", "Black", "Gold", "Rainbow" };
    public static readonly Color[] FxColors =
    {
        new Color(1, 0, 0), new Color(1, 0.5f, 0), new Color(1, 1, 0), new Color(0, 1, 0), new Color(0, 1, 1), new Color(0, 0, 1),
        new Color(0.5f, 0, 1), new Color(1, 0.4f, 0.7f), Color.white, Color.grey, Color.black, new Color(1, 0.8f, 0), new Color(1, 1, 1, 0.5f)
    };
    /// <summary>
    /// These stay null until MakeArt runs; Scenes.Register calls it before any scene is built.
    /// </summary>
    public static Material[] Colors, RingColors;

    public static void MakeArt()
    {
        Colors = ColorNames.Select(n => new Material { name = n }).ToArray();
        RingColors = ColorNames.Select(n => new Material { name = "Ring_" + n }).ToArray();
        // Each colour is registered under a path such as "GroundColors/Ground_Red", holding a
        // material of the same name.
        foreach (var n in ColorNames)
            EngineHost.RegisterResource("GroundColors/Ground_" + n, new Material { name = "Ground_" + n });
    }

    public static GameObject Obj(string name, Transform parent = null, float x = 0, float z = 0, string tag = null, float y = 0)
    {
        var g = new GameObject(name);
        // SetParent with false keeps the local values, and the position is then set in world
        // space, so x and z are world coordinates even under a moved parent.
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.position = new Vector3(x, y, z);
        if (tag != null) g.tag = tag;
        return g;
    }

    public static GameObject Child(string name, Transform parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        return g;
    }

    public static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();

    /// <summary>
    /// This returns the component rather than the collider, so calls can chain, e.g.
    /// Box(Add&lt;PelletController&gt;(...), 0.5f).
    /// </summary>
    public static T Box<T>(T c, float size, bool trigger = true, string tag = null) where T : Component
    {
        Box(c.gameObject, size, trigger, tag);
        return c;
    }

    /// <summary>
    /// The collider is a cube with equal sides and is a trigger unless told otherwise; a given tag
    /// replaces the object's tag.
    /// </summary>
    public static BoxCollider Box(GameObject g, float size, bool trigger = true, string tag = null)
    {
        var b = g.AddComponent<BoxCollider>();
        b.size = new Vector3(size, size, size);
        b.isTrigger = trigger;
        if (tag != null) g.tag = tag;
        return b;
    }

    public static MeshRenderer Mesh(GameObject g, string material = "Blank")
    {
        var r = g.AddComponent<MeshRenderer>();
        // Every call makes a new material, so no two renderers share one.
        r.material = new Material { name = material };
        return r;
    }

    /// <summary>
    /// Gives each empty GameObject, component or array field of c a child object (arrays get
    /// `count` of them), except the fields named in skip.
    /// </summary>
    public static T Fill<T>(T c, int count = 2, params string[] skip) where T : Component
    {
        // Only public instance fields are visited; non-public fields and properties are left as
        // they are.
        foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (skip.Contains(f.Name)) continue;
            Type t = f.FieldType;
            object v = f.GetValue(c);
            // An array is replaced only when it is null or empty and its element type can be
            // placed. Elements are named after the field plus an index, e.g. a field Items with
            // count 2 gets children Items0 and Items1.
            if (t.IsArray && (v == null || ((Array)v).Length == 0) && Placeable(t.GetElementType()))
            {
                var a = Array.CreateInstance(t.GetElementType(), count);
                for (int i = 0; i < count; i++) a.SetValue(Child(c, t.GetElementType(), f.Name + i), i);
                f.SetValue(c, a);
            }
            else if ((v == null || (v is UnityEngine.Object o && !o)) && (Placeable(t) || t == typeof(Material)))
                f.SetValue(c, t == typeof(Material) ? new Material { name = f.Name } : Child(c, t, f.Name));
        }
        return c;
    }

    /// <summary>
    /// Transform is excluded because every GameObject already has one and AddComponent cannot add a
    /// second.
    /// </summary>
    static bool Placeable(Type t) => t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && t != typeof(Transform));

    static object Child(Component owner, Type t, string name)
    {
        var g = Child(name, owner.transform);
        if (t == typeof(GameObject)) return g;
        // A text component gets a MeshRenderer added before the text component itself.
        if (typeof(TMP_Text).IsAssignableFrom(t)) Mesh(g);
        var c = g.AddComponent(t);
        // A renderer that still has no material gets one named after the field.
        if (c is Renderer r && r.material == null) r.material = new Material { name = name };
        // A WallController made here gets its animator, mesh parts and glow through Wall, just
        // like walls built directly.
        if (t == typeof(WallController)) Wall((WallController)c);
        return c;
    }

    /// <summary>
    /// Sets Anim, MeshObject, SecondaryObject and ColorObject, gives each of the three objects a
    /// renderer, and puts a ParticleSystem under ColorObject.
    /// </summary>
    public static WallController Wall(WallController w)
    {
        w.Anim = w.gameObject.AddComponent<Animator>();
        w.MeshObject = Obj("Mesh", w.transform); Mesh(w.MeshObject);
        w.SecondaryObject = Obj("Secondary", w.transform); Mesh(w.SecondaryObject);
        w.ColorObject = Obj("Color", w.transform); Mesh(w.ColorObject);
        Add<ParticleSystem>(Obj("Glow", w.ColorObject.transform));
        return w;
    }

    /// <summary>
    /// A wall piece the player can run into: tagged "Wall", with its collider on a child.
    /// </summary>
    public static WallController SolidWall(string name, Transform parent, float x, float z, float sizeX, float sizeZ)
    {
        // The root and the collider child are both tagged "Wall".
        var w = Wall(Add<WallController>(Obj(name, parent, x, z, "Wall")));
        var col = Obj("Collider", w.transform, x, z, "Wall");
        // The collider child stands at the same world x and z as the root, 2 units tall, with a
        // sizeX by sizeZ footprint.
        col.AddComponent<BoxCollider>().size = new Vector3(sizeX, 2, sizeZ);
        return w;
    }

    public static LanvoRa.CinematicManager Cinematic(Transform parent)
    {
        var g = Child("Cinematic", parent);
        // The Animator is added to the same child before the CinematicManager.
        Add<Animator>(g);
        return Add<LanvoRa.CinematicManager>(g);
    }

    public static ElevatorController Elevator(string name, Transform parent, float x, float z, bool withTrigger = true)
    {
        // Each elevator gets a PathObject, an Animator and its own Cinematic child. With
        // withTrigger false it has no collider at all; Landing in the scene builders relies on
        // that.
        var g = Obj(name, parent, x, z);
        Add<PathObject>(g);
        Add<Animator>(g);
        var e = Add<ElevatorController>(g);
        if (withTrigger) Box(e, 0.5f);
        e.ElevatorCinematic = Cinematic(g.transform);
        return e;
    }
}
