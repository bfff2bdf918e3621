/*
 * Base class for the game tests. Each test starts from a reset host, cleared shared data, a
 * freshly initialised unlock state with plain product ids, and the common popup prefabs. Dispose
 * fails the test if the host recorded any exception. The static helpers build scene objects, from
 * bare nodes to collider boxes, drag tools and popup prefabs. Because this state is static and
 * shared, the assembly attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What every test starts from: an empty world with fresh saved data, and the popups the pages open.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// As a base constructor this runs before each derived constructor, so a test class can
    /// register its own scenes and prefabs on top of these.
    /// </summary>
    protected GameTest()
    {
        EngineHost.Reset();
        BasePageManager.sharedData.Clear();
        UnlockManager.instance.Init();
        // Plain ids; HomeTests expects the launch page to replace full_version and no_ads.
        UnlockManager.full_version = "full_version";
        UnlockManager.all_content = "all_content";
        UnlockManager.all_level = "all_level";
        UnlockManager.no_ads = "no_ads";
        RegisterCommonPrefabs();
    }

    public virtual void Dispose()
    {
        Assert.Empty(EngineHost.exceptions);
    }

    protected static T Add<T>(string name, Transform parent = null) where T : Component
    {
        // RectTransform itself and any Graphic, such as Image and Text, get a RectTransform at
        // creation; other types get a plain Transform.
        GameObject go = new GameObject(name, typeof(T) == typeof(RectTransform) || typeof(Graphic).IsAssignableFrom(typeof(T)) ? new[] { typeof(RectTransform) } : new Type[0]);
        go.transform.SetParent(parent, false);
        // For Transform and RectTransform the existing transform is returned rather than a second
        // one being added.
        return typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    protected static Transform Node(string name, Transform parent = null, float x = 0f, float y = 0f)
    {
        Transform t = Add<Transform>(name, parent);
        // The position is local to the parent, unlike Box, which sets a world position.
        t.localPosition = new Vector3(x, y, 0f);
        return t;
    }

    // A sprite with a box collider at a world point, as the taps and drags find them.
    protected static BoxCollider2D Box(string name, Transform parent, float x, float y, float size = 1f)
    {
        BoxCollider2D box = Add<BoxCollider2D>(name, parent);
        box.gameObject.AddComponent<SpriteRenderer>();
        box.transform.position = new Vector3(x, y, 0f);
        // A square of side size, one world unit by default.
        box.size = Vector2.one * size;
        return box;
    }

    // A drag tool as the scenes hold one: its drag target, with the trigger point inside, moves with the finger.
    protected static UGUIDrag Drager(Transform t)
    {
        UGUIDrag drag = t.gameObject.AddComponent<UGUIDrag>();
        drag.dragTarget = Add<RectTransform>("DragTarget", t);
        // The trigger point is a child of the drag target, so it moves with it.
        drag.triggerPos = Node("Trigger", drag.dragTarget);
        return drag;
    }

    protected static CollisionTriggerTool Tool(Transform t, UnityAction<CollisionTriggerTool> hover, IEnumerable<Collider2D> targets)
    {
        CollisionTriggerTool tool = t.gameObject.AddComponent<CollisionTriggerTool>();
        tool.drager = Drager(t);
        tool.targetColliders.AddRange(targets);
        tool.onHover.AddListener(hover);
        return tool;
    }

    protected static ParticleSystem Particle(string name, Transform parent = null)
    {
        return Add<ParticleSystem>(name, parent);
    }

    protected static void Popup<T>(string name, Action<T> setup = null) where T : BasePopUp
    {
        EngineHost.RegisterPrefab(name, () =>
        {
            // Each time the host builds the prefab, a fresh object named after it is made and set
            // up.
            T popUp = Add<T>(name);
            if (setup != null)
            {
                setup(popUp);
            }
            return popUp.gameObject;
        });
    }

    static void RegisterCommonPrefabs()
    {
        EngineHost.RegisterPrefab("BlockLayer2", () => Add<Image>("BlockLayer2").gameObject);
        Popup<ConfirmPopUpController>("ConfirmPopUp", p => p.txtInfo = Add<Text>("Info", p.transform));
        Popup<RateUsPopUp>("RateUsPopUp", p => p.rateUrl = "https://example.org/rate");
        Popup<IapPopUp>("IapPopUp");
        Popup<PresentPopupController>("PresentPopup");
        Popup<StoryBoardPopup>("StoryBoardPopup", p =>
        {
            p.bg = Add<SpriteRenderer>("Bg", p.transform);
            p.board = Add<SpriteRenderer>("Board", p.transform);
        });
    }

    protected static bool Logged(string line)
    {
        // Matches a whole log line exactly.
        return EngineHost.log.Contains(line);
    }
}
