// The parts only a scene or a caller places, placed here in-process as a scene would and run on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The engine stand-in is one process-wide scene: these tests run alone, one at a time.</summary>
[CollectionDefinition("InProcessScene", DisableParallelization = true)]
public class InProcessSceneCollection { }

[Collection("InProcessScene")]
public class ScenePartsTests : IDisposable
{
    /// <summary>
    /// Only root objects are recorded. Children go with their root when Dispose destroys it.
    /// </summary>
    readonly List<GameObject> Placed = new List<GameObject>();

    GameObject Place(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale as given, not its
        // world ones.
        if (parent != null) go.transform.SetParent(parent, false);
        else Placed.Add(go);
        return go;
    }

    static void Frames(float seconds, Action eachFrame = null)
    {
        for (float t = 0; t < seconds; t += 1f / 30f)
        {
            StubEngine.Frame(1f / 30f);
            eachFrame?.Invoke();
        }
    }

    public void Dispose()
    {
        // Destroys the placed roots right away, so the next test starts from an empty scene.
        foreach (GameObject go in Placed) UnityEngine.Object.DestroyImmediate(go);
    }

    [Fact]
    public void LightFollowsTheGameHourThroughItsCurve()
    {
        // This short TimeInterval, together with clock.Update called each frame, is what advances
        // the game clock within these few frames.
        Place("Constants").AddComponent<GameConstant>().TimeInterval = 0.01f;
        CGameTimeManger clock = CGameTimeManger.GameTimeManger;
        clock.InitGameTime(0);
        int hour = 0, minute = 0;

        // A light with no curve is left as it is.
        GameObject dark = Place("Lamp without curve");
        Light lamp = dark.AddComponent<Light>();
        lamp.intensity = 0.7f;
        dark.AddComponent<LightManager>();
        // The lamp has no curve, so its 0.7 intensity must come out unchanged after frames in
        // which the clock runs.
        Frames(0.1f, clock.Update);
        Assert.Equal(0.7f, lamp.intensity);

        // The sun's curve: intensity = hour / 24. It takes the clock's light slot at Start, then two game hours pass (a game minute a frame).
        GameObject sun = Place("Directional Light");
        Light light = sun.AddComponent<Light>();
        sun.AddComponent<LightManager>().IntensityCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(24, 1));
        clock.AddListenerUpdateTimeEvent((h, m) => { hour = h; minute = m; });
        // One frame lets the sun's LightManager start, so its intensity is set from the current
        // hour. For example, 6:30 gives 6.5 / 24 ≈ 0.271.
        StubEngine.Frame(1f / 30f);
        Assert.Equal((hour + minute / 60f) / 24f, light.intensity, 3);
        float start = hour + minute / 60f;
        int startMinutes = hour * 60 + minute;
        // 120 frames advance the clock about two game hours, one game minute a frame.
        Frames(120f / 30f, clock.Update);
        // The listener is told each game minute, not only when it registered.
        Assert.InRange((hour * 60 + minute - startMinutes + 1440) % 1440, 119, 121);
        float now = start + 2f;
        // The expected hour wraps the same way, so 23.5 + 2 becomes 1.5.
        if (now >= 24f) now = now - 24f;
        // The range lets the light trail the clock by up to 11 game minutes, or lead it by 2.
        Assert.InRange(light.intensity, (now - 11f / 60f) / 24f, (now + 2f / 60f) / 24f);
    }

    [Fact]
    public void NpcWalksBetweenItsTargetsAndRests()
    {
        GameObject left = Place("TargetLeft");
        left.transform.position = new Vector3(-4, 0, 0);
        GameObject right = Place("TargetRight");
        right.transform.position = new Vector3(4, 0, 0);
        GameObject npc = Place("Npc");
        Animator animator = npc.AddComponent<Animator>();
        NavMeshAgent agent = npc.AddComponent<NavMeshAgent>();
        agent.speed = 8;
        NpcController controller = npc.AddComponent<NpcController>();
        controller.TragetList.Add(left);
        // An empty slot in the target list; the comment below notes that picking it costs a 1 s
        // wait.
        controller.TragetList.Add(null);
        controller.TragetList.Add(right);

        // A second NPC with no targets must stay at the origin with speed 0 for the whole run.
        GameObject idle = Place("NpcWithoutTargets");
        idle.AddComponent<Animator>();
        idle.AddComponent<NavMeshAgent>();
        idle.AddComponent<NpcController>();

        // For the first 2.9 s, the NPC has not moved from the origin.
        Frames(2.9f);
        Assert.Equal(Vector3.zero, npc.transform.position);
        // Each pick is random (the empty slot or the current target costs a 1 s wait): run until both
        // targets are reached and a second's rest at the second one is over.
        var visited = new HashSet<string>();
        int walking = 0, resting = 0, after = 0;
        // The loop is capped at 600 s of frames. It ends 30 frames (1 s) after both targets have
        // been reached.
        for (int frame = 0; frame < 30 * 600 && after < 30; frame++)
        {
            StubEngine.Frame(1f / 30f);
            // Reaching a target is taken as an exact position match, so arrival is expected to
            // land on the target's position.
            bool atTarget = npc.transform.position == left.transform.position || npc.transform.position == right.transform.position;
            if (atTarget) visited.Add(npc.transform.position.x < 0 ? "left" : "right");
            // While walking, the animator's Spd should equal the agent's speed of 8. At a target
            // it should be 0.
            if (!atTarget && animator.GetFloat("Spd") == 8) walking++;
            if (atTarget && animator.GetFloat("Spd") == 0) resting++;
            if (visited.Count == 2) after++;
        }
        Assert.Equal(2, visited.Count);
        // At least 60 resting frames means at least 2 s spent standing at targets at 30 frames a
        // second.
        Assert.True(walking > 0 && resting >= 60, walking + " frames walking, " + resting + " resting");
        Assert.Equal(Vector3.zero, idle.transform.position);
        Assert.Equal(0, idle.GetComponent<Animator>().GetFloat("Spd"));
    }

    JoyStick PlaceJoyStick(out GameObject touch, out GameObject cancel)
    {
        // Canvas "Canvas" (screen-space, centred on the screen) / Skill / Button_Skill_1_cancel (400 px above)
        //                                                       / JoyStick (ScrollRect) / Viewport (200 wide) / Joy, Button_Skill_1_touch/Imagemask
        //                                                                            / Viewport1
        GameObject canvas = Place("Canvas");
        canvas.AddComponent<Canvas>();
        // Centres the canvas on the screen. This spot is where the stub's Press and Drag offsets
        // are measured from.
        canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Transform skill = Place("Skill", canvas.transform).transform;
        cancel = Place("Button_Skill_1_cancel", skill);
        // The cancel button sits 400 px above. The later Drag(0, 400) ends a drag on it, and
        // Press(cancel) presses outside the touch button.
        cancel.transform.localPosition = new Vector3(0, 400, 0);
        GameObject stick = Place("JoyStick", skill);
        GameObject viewport = Place("Viewport", stick.transform);
        viewport.AddComponent<Image>();
        ((RectTransform)viewport.transform).sizeDelta = new Vector2(200, 200);
        Place("Joy", viewport.transform).AddComponent<Image>();
        touch = Place("Button_Skill_1_touch", viewport.transform);
        Place("Imagemask", touch.transform).AddComponent<Image>();
        Place("Viewport1", stick.transform).AddComponent<Image>();
        stick.AddComponent<ScrollRect>();
        return stick.AddComponent<JoyStick>();
    }

    [Fact]
    public void JoyStickTurnsPointerInputIntoItsEvents()
    {
        GameObject touch, cancel;
        JoyStick stick = PlaceJoyStick(out touch, out cancel);
        // Lets the placed components run their first frames before any input arrives.
        Frames(0.1f);
        stick.JoyStickEnable = true;
        var events = new List<string>();
        JoyStickArgs lastMove = null;
        stick.RegisterJoyStickHandler(JoySitckEvent.JoySitck_Down, (o, e) => events.Add("down"));
        stick.RegisterJoyStickHandler(JoySitckEvent.JoySitck_Up, (o, e) => events.Add("up"));
        stick.RegisterJoyStickHandler(JoySitckEvent.JoySitck_LongPress, (o, e) => events.Add("long"));
        stick.RegisterJoyStickHandler(JoySitckEvent.JoySitck_BeginDrag, (o, e) => events.Add("begin"));
        stick.RegisterJoyStickHandler(JoySitckEvent.JoySitck_MoveDrag, (o, e) => lastMove = e);
        // A sender of null on the end-drag event marks a cancel, so the log tells the two endings
        // apart.
        stick.RegisterJoyStickHandler(JoySitckEvent.JoySitck_EndDrag, (o, e) => events.Add(o == null ? "cancel" : "end"));
        PointerEventData data = new PointerEventData(EventSystem.current);
        RectTransform knob = (RectTransform)stick.transform.Find("Viewport/Joy");

        // A short tap: down, up; the touch button hides while the stick is held.
        StubEngine.Press(touch);
        // While the stick is held, the touch button is hidden and the cancel button is shown.
        Assert.False(touch.activeSelf);
        Assert.True(cancel.activeSelf);
        Frames(0.1f);
        StubEngine.Release(touch);
        Assert.True(touch.activeSelf);
        // A 0.1 s tap is too short for a long press, so only down and up are reported.
        Assert.Equal("down up", string.Join(" ", events));

        // A long press, then a drag to the right (the ScrollRect moves the knob past the edge; it is held on the 98 px circle).
        events.Clear();
        StubEngine.Press(touch);
        Frames(0.5f);
        stick.OnBeginDrag(data);
        StubEngine.Drag(150, 0);
        // Sets the knob to 150 px by hand, as the ScrollRect would. OnDrag then pulls it back to
        // 98 on the same direction, with a scale of 1 at the edge.
        knob.anchoredPosition = new Vector2(150, 0);
        stick.OnDrag(data);
        Frames(0.1f);
        Assert.Equal(new Vector2(98, 0), knob.anchoredPosition);
        Assert.Equal(new Vector3(1, 0, 0), lastMove.Direction);
        Assert.Equal(1f, lastMove.Scale, 3);
        stick.OnEndDrag(data);
        StubEngine.Release(touch);
        Assert.Equal("down long begin end", string.Join(" ", events));

        // A drag that ends on the cancel button is a cancel (no sender), reported once.
        events.Clear();
        StubEngine.Press(touch);
        stick.OnBeginDrag(data);
        StubEngine.Drag(0, 400);
        stick.OnDrag(data);
        stick.OnEndDrag(data);
        StubEngine.Release(touch);
        // A drag ending on the cancel button reports the cancel once, and no up event follows the
        // release.
        Assert.Equal("down begin cancel", string.Join(" ", events));

        // A stick that may move stays put when pressed on itself.
        stick.JoyStickMoveState = true;
        StubEngine.Press(touch);
        // With JoyStickMoveState on, a press on the stick's own button leaves the stick at its
        // local origin.
        Assert.Equal(Vector3.zero, stick.transform.localPosition);
        StubEngine.Release(touch);
    }

    [Fact]
    public void JoyStickIgnoresPressesWhenOffCoolingOrOutsideItsButton()
    {
        GameObject touch, cancel;
        JoyStick stick = PlaceJoyStick(out touch, out cancel);
        Frames(0.1f);
        var events = new List<string>();
        // Each lambda captures its own loop variable, so every handler logs the name of its own
        // event kind.
        foreach (JoySitckEvent kind in new[] { JoySitckEvent.JoySitck_Down, JoySitckEvent.JoySitck_Up, JoySitckEvent.JoySitck_BeginDrag, JoySitckEvent.JoySitck_EndDrag, JoySitckEvent.JoySitck_LongPress })
            stick.RegisterJoyStickHandler(kind, (o, e) => events.Add(kind.ToString()));
        PointerEventData data = new PointerEventData(EventSystem.current);

        // Not enabled yet: nothing.
        StubEngine.Press(touch);
        stick.OnBeginDrag(data);
        StubEngine.Release(touch);
        Assert.Empty(events);

        // Cooling: no down and no drag, but a held press still reports its long press.
        stick.JoyStickEnable = true;
        // Starts a 0.5 s cooldown. During it, down and drag start are dropped, but the held press
        // still reports a long press.
        stick.RefreshJoyStickCoolingTime(0.5f);
        StubEngine.Press(touch);
        stick.OnBeginDrag(data);
        Frames(0.5f);
        StubEngine.Release(touch);
        Assert.Equal("JoySitck_LongPress", string.Join(" ", events));

        // A cooldown set during a drag still lets the release end it, and no move follows.
        events.Clear();
        int moves = 0;
        stick.RegisterJoyStickHandler(JoySitckEvent.JoySitck_MoveDrag, (o, e) => moves++);
        // A cooldown of 0 clears the previous one, so the next press and drag start are reported.
        stick.RefreshJoyStickCoolingTime(0f);
        StubEngine.Press(touch);
        stick.OnBeginDrag(data);
        // A cooldown started mid-drag must not swallow the end-drag event, and no move may follow
        // it.
        stick.RefreshJoyStickCoolingTime(0.5f);
        stick.OnEndDrag(data);
        StubEngine.Release(touch);
        Frames(0.2f);
        Assert.Equal("JoySitck_Down JoySitck_BeginDrag JoySitck_EndDrag", string.Join(" ", events));
        Assert.Equal(0, moves);

        // A press outside the touch button (on the cancel button's spot) starts nothing.
        events.Clear();
        stick.RefreshJoyStickCoolingTime(0f);
        // LongPress is unregistered, so only Down, Up, BeginDrag and EndDrag could show up in the
        // empty log below.
        stick.UnRegisterJoyStickHandler(JoySitckEvent.JoySitck_LongPress);
        StubEngine.Press(cancel);
        StubEngine.Release(cancel);
        Assert.Empty(events);
    }

    /// <summary>
    /// This subclass exists to set the body and animator that the base class's methods work on. The
    /// base is given null.
    /// </summary>
    class Wearer : CPlayerBase
    {
        public Wearer(GameObject body) : base(null)
        {
            PlayerObject = body;
            PlayerAnimator = body.AddComponent<Animator>();
        }
    }

    [Fact]
    public void AFiremanPlaysATwoPartActionAndWearsTheNamedApparel()
    {
        GameObject body = Place("Fireman");
        GameObject hat = Place("hat", body.transform);
        GameObject cap = Place("cap", body.transform);
        Wearer fireman = new Wearer(body);
        body.GetComponent<Animator>().SetFloat("Spd", 2f);
        // The argument has the form name|type. This call must bring the float Spd back from 2 to
        // 0.
        fireman.PlayInteractionAction("Spd|float");
        Assert.Equal(0f, body.GetComponent<Animator>().GetFloat("Spd"));
        // Apparel is found by child name. Only the named cap is hidden; the hat stays active.
        fireman.SetPlayerApparel("cap", false);
        Assert.False(cap.activeSelf);
        Assert.True(hat.activeSelf);
    }

    [Fact]
    public void TablesReadTheSameUnderACommaDecimalLocale()
    {
        CultureInfo saved = CultureInfo.CurrentCulture;
        try
        {
            // de-DE writes decimals with a comma. The table values must still read as 0.05 and
            // 0.02 under this culture, whatever the current culture is.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            CFireRaidDataMgr raids = new CFireRaidDataMgr();
            raids.LoadFireRaidDataFile();
            Assert.Equal(0.05f, raids.GetFireRaidData(1).MedalAddHpRate);
            CMedalDataMgr medals = new CMedalDataMgr();
            medals.LoadMedalDataFile();
            List<CMedalData> tiers;
            medals.GetMedalDataList(out tiers);
            Assert.Equal(0.02f, tiers[0].Addition);
        }
        finally
        {
            // Restored in finally so that later tests in the process run under the culture they
            // started with.
            CultureInfo.CurrentCulture = saved;
        }
    }

    class RecordingState : CFSMState
    {
        public readonly List<string> Log;
        /// <summary>
        /// Controls TranslateStateCondition, letting the test make the current state refuse to be
        /// left.
        /// </summary>
        public bool MayLeave = true;
        public RecordingState(PlayerState_Enum state, List<string> log) : base(state) { Log = log; }
        public override bool TranslateStateCondition() { return MayLeave; }
        public override void OnStateEnter(params object[] args) { Log.Add("enter " + CurrentPlayerState + (args.Length > 0 ? " " + args[0] : "")); }
        public override void OnStateStay() { Log.Add("stay " + CurrentPlayerState); }
        public override void OnStateExit() { Log.Add("exit " + CurrentPlayerState); }
    }

    [Fact]
    public void StateMachineMovesBetweenItsRegisteredStates()
    {
        var log = new List<string>();
        RecordingState idle = new RecordingState(PlayerState_Enum.PlayerState_Idle, log);
        RecordingState move = new RecordingState(PlayerState_Enum.PlayerState_Move, log);
        // The expected log begins with entering idle, so the start state is entered before it is
        // first left.
        CFSMStateMachine machine = new CFSMStateMachine(idle);
        machine.AddState(move);
        machine.AddState(new CFSMDeadState(PlayerState_Enum.PlayerState_Dead, null));

        Assert.True(machine.TranslateState(PlayerState_Enum.PlayerState_Move, "run"));
        // Update calls OnStateStay on the current state only, which here is move.
        machine.Update();
        Assert.Equal("enter PlayerState_Idle|exit PlayerState_Idle|enter PlayerState_Move run|stay PlayerState_Move", string.Join("|", log));
        Assert.True(machine.IsPlayerState(PlayerState_Enum.PlayerState_Move));

        // The same state, a state never added, and leaving a state that holds on are all refused.
        Assert.False(machine.TranslateState(PlayerState_Enum.PlayerState_Move));
        Assert.False(machine.TranslateState(PlayerState_Enum.PlayerState_Skill));
        move.MayLeave = false;
        // Refused because the current state, move, returns false from TranslateStateCondition.
        Assert.False(machine.TranslateState(PlayerState_Enum.PlayerState_Dead));
        move.MayLeave = true;
        Assert.True(machine.TranslateState(PlayerState_Enum.PlayerState_Dead));
        Assert.True(machine.IsPlayerState(PlayerState_Enum.PlayerState_Dead));
        // Dead can be left again once its condition allows it, so the machine returns to idle.
        Assert.True(machine.TranslateState(PlayerState_Enum.PlayerState_Idle));
        Assert.True(machine.IsPlayerState(PlayerState_Enum.PlayerState_Idle));
    }

    [Fact]
    public void StringUnitReadsBackWhatItWrote()
    {
        StringUnit writer = new StringUnit();
        writer.Write(42);
        writer.Write(-7);
        writer.Write(0.5f);
        writer.Write(true);
        writer.Write(false);
        writer.Write("fire");
        writer.Write("");
        // The values cover negatives, an empty string, 999.99 and a large x, to check that number
        // formats survive the round trip.
        writer.Write(new Vector2(1.25f, -3f));
        writer.Write(new Vector3(10f, 0f, 999.99f));
        writer.Write(new Vector3(1500.5f, -250f, 3f));
        writer.Write(new Color(0.5f, 0.25f, 1f, 0f));

        // The reader gets only the written content. Values must be read back in the order they
        // were written.
        StringUnit reader = new StringUnit { Content = writer.Content };
        Assert.Equal(42, reader.ReadInt());
        Assert.Equal(-7, reader.ReadInt());
        Assert.Equal(0.5f, reader.ReadFloat());
        Assert.True(reader.ReadBool());
        Assert.False(reader.ReadBool());
        Assert.Equal("fire", reader.ReadString());
        Assert.Equal("", reader.ReadString());
        Assert.Equal(new Vector2(1.25f, -3f), reader.ReadVector2());
        Assert.Equal(new Vector3(10f, 0f, 999.99f), reader.ReadVector3());
        Assert.Equal(new Vector3(1500.5f, -250f, 3f), reader.ReadVector3());
        Assert.Equal(new Color(0.5f, 0.25f, 1f, 0f), reader.ReadColor());
    }

    class PrivateMade
    {
        /// <summary>
        /// A private constructor; the singleton still builds one instance of this class.
        /// </summary>
        PrivateMade() { }
    }

    [Fact]
    public void SingletonHandsOutOneInstance()
    {
        Assert.Same(Singleton<PrivateMade>.get(), Singleton<PrivateMade>.get());
        Assert.NotNull(Singleton<StringUnit>.get());
        Assert.Same(Singleton<StringUnit>.get(), Singleton<StringUnit>.get());
    }

    [Fact]
    public void SerializableDictionarySavesAndLoadsThroughStateStorage()
    {
        // The stub's storage path is saved here and restored in finally, so other tests keep their
        // own location.
        string saved = StubEngine.PersistentDataPath;
        string dir = Path.Combine(Path.GetTempPath(), "firestation-scene-" + Guid.NewGuid().ToString("N"));
        try
        {
            StubEngine.PersistentDataPath = dir;
            // Byte keys, plus RoleCardData built with four arguments and with three, check that
            // both shapes come back.
            var cards = new SerializableDictionary<byte, RoleCardData> { { 1, new RoleCardData(1, 2, 3, 4) }, { 7, new RoleCardData(7, 1, 0) } };
            StateStorage.SaveData("18888CardData", cards);
            StateStorage.SaveData("Empty", new SerializableDictionary<string, int>());
            StateStorage.SaveData("Names", new SerializableDictionary<string, int> { { "hose", 2 }, { "ladder", 5 } });
            // PlayerPrefs.Save writes the saves to the file under the current path, which the
            // reads below depend on.
            PlayerPrefs.Save();

            // A restart: the saves are read back from the file.
            StubEngine.PersistentDataPath = dir + "-other";
            Assert.False(StateStorage.HasKey("18888CardData"));
            StubEngine.PersistentDataPath = dir;
            var loaded = StateStorage.LoadData<SerializableDictionary<byte, RoleCardData>>("18888CardData");
            Assert.Equal(new byte[] { 1, 7 }, loaded.Keys);
            // The fields are cast to int so that the expected plain ints compare equal whatever
            // the fields' own types are.
            Assert.Equal(new object[] { 1, 2, 3, 4 }, new object[] { (int)loaded[1].nCardId, (int)loaded[1].nCardLv, (int)loaded[1].nCardNum, (int)loaded[1].nCanFightTimes });
            Assert.Equal(1, loaded[7].nCardLv);
            Assert.Empty(StateStorage.LoadData<SerializableDictionary<string, int>>("Empty"));
            Assert.Equal(5, StateStorage.LoadData<SerializableDictionary<string, int>>("Names")["ladder"]);
            // Loading a key that was never saved returns null rather than an empty dictionary.
            Assert.Null(StateStorage.LoadData<SerializableDictionary<string, int>>("Missing"));
            StateStorage.ClearData("Names");
            Assert.False(StateStorage.HasKey("Names"));
        }
        finally
        {
            StubEngine.PersistentDataPath = saved;
            // Both folders are deleted, since reading under the second path may have created it.
            foreach (string d in new[] { dir, dir + "-other" })
                if (Directory.Exists(d)) Directory.Delete(d, true);
        }
    }
}
