/*
 * Keeps one persistent GameManager that other scripts reach through static accessors. It provides
 * a shared signal bus, and it finds or creates sub-managers on first use for timers, timelines,
 * play state, dialogue, camera and colour palettes. Each sub-manager is looked up among the
 * manager's children, added to its GameObject if absent, and cached. For an isometric eight-way
 * grid, ForceConvertVector snaps any vector onto one of the eight Directions, GetDirectionIndex
 * turns an exact direction into an index, and GetDirectionNext steps around that ring.
 */
using System;
using MyHelperFunctions;
using Serializables;
using SignalBusNS;
using UnityEngine;
using VEC2;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake and null until a GameManager has awoken; every static accessor reads
    /// through it.
    /// </summary>
    protected static GameManager _inst = null;
    /// <summary>
    /// Because SignalBus reads through Inst, a newer manager that replaces the old one in Awake
    /// also replaces the bus that Emit calls reach.
    /// </summary>
    public SignalBusNS.SignalBus signalBus = new SignalBusNS.SignalBus();
    /// <summary>
    /// The vertical part of the diagonal directions before normalizing: with 0.25, north-east is
    /// (1, 0.25), normalized to about (0.970, 0.243).
    /// </summary>
    public static float isometricRatio = 0.25f;

    /// <summary>
    /// Signal names passed to SignalBus; the level managers emit WorldEmotionChange with an Emotion
    /// value.
    /// </summary>
    public class Signals {
        public const string PreDashIndicateOn = "preDashIndicateOn";
        public const string PreDashIndicateOff = "preDashIndicateOff";
        public const string EnterCutScene = "enterCutScene";
        public const string ExitCutScene = "exitCutScene";
        public const string StartDialogue = "startDialogue";

        public const string NextSentence = "nextSentence";
        public const string WorldEmotionChange = "worldEmotionChange";
        
    }
    public static SignalBusNS.SignalBus SignalBus {
        get => Inst?.signalBus;
    }
    private TimerManager timerManager;
    public static TimerManager Timer {
        get {
            // The bool test uses Unity's object check, so a destroyed TimerManager counts as
            // missing and is looked up again. Reading Inst.timerManager needs a GameManager to
            // exist; the ?. on the later lines does not cover this first access.
            if (!Inst.timerManager) {
                Inst.timerManager = Inst?.GetComponentInChildren<TimerManager>();
                if (Inst.timerManager == null) {
                    Inst.timerManager = Inst?.gameObject.AddComponent<TimerManager>();
                }
            }
            return Inst.timerManager;
        }
    }
    private TimelineManager timelineManager;
    /// <summary>
    /// Same find-or-add-and-cache pattern as Timer, here for TimelineManager; the accessors below
    /// repeat it for their own types.
    /// </summary>
    public static TimelineManager Timeline {
        get {
            if (!Inst.timelineManager) {
                Inst.timelineManager = Inst?.GetComponentInChildren<TimelineManager>();
                if (Inst.timelineManager == null) {
                    Inst.timelineManager = Inst?.gameObject.AddComponent<TimelineManager>();
                }
            }
            return Inst.timelineManager;
        }
    }
    private PlayStateManager playStateManager;
    public static PlayStateManager PlayState {
        get {
            if (!Inst.playStateManager) {
                Inst.playStateManager = Inst?.GetComponentInChildren<PlayStateManager>();
                if (Inst.playStateManager == null) {
                    Inst.playStateManager = Inst?.gameObject.AddComponent<PlayStateManager>();
                }
            }
            return Inst.playStateManager;
        }
    }

    private Dialogue_Scripts.DialogueManager dialogueManager;
    public static Dialogue_Scripts.DialogueManager Dialogue {
        get {
            if (!Inst.dialogueManager) {
                Inst.dialogueManager =
                    Inst?.GetComponentInChildren<Dialogue_Scripts.DialogueManager>();
                if (Inst.dialogueManager == null) {
                    Inst.dialogueManager = Inst?.gameObject.AddComponent<Dialogue_Scripts.DialogueManager>();
                }
            }

            return Inst.dialogueManager;
        }
    }

    private CameraManager cameraManager;
    public static CameraManager Camera {
        get {
            if (!Inst.cameraManager) {
                Inst.cameraManager =
                    Inst?.GetComponentInChildren<CameraManager>();
                if (Inst.cameraManager == null) {
                    Inst.cameraManager = Inst?.gameObject.AddComponent<CameraManager>();
                }
            }

            return Inst.cameraManager;
        }
    }

    private ColorPaletteAnimator colorPalettes;
    public static ColorPaletteAnimator ColorPalettes {
        get {
            if (!Inst.colorPalettes) {
                Inst.colorPalettes =
                    Inst?.GetComponentInChildren<ColorPaletteAnimator>();
                if (Inst.colorPalettes == null) {
                    Inst.colorPalettes = Inst?.gameObject.AddComponent<ColorPaletteAnimator>();
                }
            }

            return Inst.colorPalettes;
        }
    }

    public static GameManager Manager {
        get => Inst;
    }

    public static GameManager Instance {
        get => Inst;
    }

    public static GameManager Inst {
        get => _inst;
    }


    /// <summary>
    /// The newest GameManager wins: an earlier instance is destroyed with its GameObject and this
    /// one persists across scene loads.
    /// </summary>
    private void Awake() {
        if (_inst != null && _inst != this) {
            // Destroying the old GameObject also removes the sub-managers found on or added to it,
            // so the accessors refill their caches from this instance.
            Destroy(_inst.gameObject);
        }

        DontDestroyOnLoad(gameObject);
        _inst = this;
    }

    // Start is called before the first frame update
    void Start() { }


    /// <summary>
    /// Eight unit vectors, clockwise from north in the order of the DIR_IND constants, with
    /// diagonals flattened by isometricRatio; a new array is built on every read.
    /// </summary>
    public static Vector2[] Directions {
        get {
            var ratio = isometricRatio;
            return new[] {
                new Vector2(0f, 1f).normalized, // N
                new Vector2(1f, ratio).normalized,
                new Vector2(1f, 0f).normalized,
                new Vector2(1f, -ratio).normalized,
                new Vector2(0f, -1f).normalized,
                new Vector2(-1f, -ratio).normalized,
                new Vector2(-1f, 0f).normalized,
                new Vector2(-1f, ratio).normalized,
            };
        }
    }

    /// <summary>
    /// Same order as Directions but with 45-degree diagonals; these form the sector edges that
    /// ForceConvertVector uses to classify other vectors.
    /// </summary>
    public static Vector2[] PreDirections {
        get {
            float diagonalRatio = 1;
            return new[] {
                new Vector2(0, 1).normalized, // N
                new Vector2(1, 1 * diagonalRatio).normalized,
                new Vector2(1, 0).normalized,
                new Vector2(1, -1 * diagonalRatio).normalized,
                new Vector2(0, -1).normalized,
                new Vector2(-1, -1 * diagonalRatio).normalized,
                new Vector2(-1, 0).normalized,
                new Vector2(-1, 1 * diagonalRatio).normalized
            };
        }
    }

    /// <summary>
    /// Snaps dir first so off-grid input still gets an index, then moves offset slots around the
    /// ring: north-west (7) with offset 1 gives 8 MOD 8 = 0, north.
    /// </summary>
    public static Vector2 GetDirectionNext(Vector2 dir, int offset = 1) {
        var forcedDir = ForceConvertVector(dir);
        int ind = GetDirectionIndex(forcedDir.normalized);
        return Directions[(ind + offset).MOD(Directions.Length)];
    }

    public static Vector2 ForceConvertVector(Vector2 dir) {
        dir = dir.normalized;
        float dirDeg = (-dir.Angle()).MOD(360f);
        var preDirections = PreDirections;
        var directions = Directions;

        // An exact hit on either table maps straight across: (1, 1) matches PreDirections[1] and
        // returns Directions[1], the flattened north-east.
        for (int ind = 0; ind < directions.Length; ind++) {
            if (PreDirections[ind] == dir) {
                return directions[ind];
            }

            if (Directions[ind] == dir) {
                return directions[ind];
            }
        }

        // Otherwise each PreDirections entry and the next one form a half-open angle range, and
        // the vector takes the Directions entry at the range's first edge. Where wrapping makes
        // the first edge larger, 360 is added to the second so the range stays contiguous.
        for (int i = 0; i <= directions.Length; i++) {
            int ind = i.MOD(directions.Length);
            int nextInd = (i + 1).MOD(directions.Length);
            float deg1 = preDirections[ind].Angle();
            float deg2 = preDirections[nextInd].Angle();

            deg1 = (-deg1).MOD(360f);
            deg2 = (-deg2).MOD(360f);

            if (deg1 > deg2) {
                deg2 += 360;
            }

            if (dirDeg >= deg1 && dirDeg < deg2) {
                return directions[ind];
            }
        }

        // Returned normalized but not snapped when no range matched.
        return dir;
    }

    /// <summary>
    /// Fixed order, independent of the enum's declaration: NEUTRAL 0, JOY 1, ANGER 2, SAD 3, FEAR
    /// 4; any other value maps to 0.
    /// </summary>
    public static int GetEmotionIndex(EmotionNS.Emotion emotion) {
        switch (emotion) {
            case EmotionNS.Emotion.NEUTRAL:
                return 0;
            case EmotionNS.Emotion.JOY:
                return 1;
            case EmotionNS.Emotion.ANGER:
                return 2;
            case EmotionNS.Emotion.SAD:
                return 3;
            case EmotionNS.Emotion.FEAR:
                return 4;
        }

        return 0;
    }

    /*
    0: (0, 1) NORTH
    1: (1, RATIO) NORTH_EAST
    2: (1, 0) EAST
    3: (1, -RATIO) SOUTH_EAST
    4: (0, -1) SOUTH
    5: (-1, -RATIO) SOUTH_WEST
    6: (-1, 0) WEST
    7: (-1, RATIO) NORTH_WEST
    8: OTHER
     */
    public const int DIR_IND_TOP = 0, DIR_IND_TOP_RIGHT = 1, DIR_IND_RIGHT = 2, DIR_IND_BOTTOM_RIGHT = 3,
        DIR_IND_BOTTOM = 4, DIR_IND_BOTTOM_LEFT = 5, DIR_IND_LEFT = 6, DIR_IND_TOP_LEFT = 7;

    public static int GetDirectionIndex(Vector2 dir) {
        return GetDirectionIndex(dir, isometricRatio);
    }


    /// <summary>
    /// Matches only the eight exact directions for the given ratio, using Unity's approximate
    /// Vector2 equality. Anything else returns 8, including the zero vector, or (1, 1) when the
    /// ratio is 0.25.
    /// </summary>
    public static int GetDirectionIndex(Vector2 facingDir, float isometricRatio) {
        var ratio = isometricRatio;
        facingDir.Normalize();

        return
            facingDir == new Vector2(0, 1).normalized ? DIR_IND_TOP :
            facingDir == new Vector2(1, ratio).normalized ? DIR_IND_TOP_RIGHT :
            facingDir == new Vector2(1, 0).normalized ? DIR_IND_RIGHT :
            facingDir == new Vector2(1, -ratio).normalized ? DIR_IND_BOTTOM_RIGHT :
            facingDir == new Vector2(0, -1).normalized ? DIR_IND_BOTTOM :
            facingDir == new Vector2(-1, -ratio).normalized ? DIR_IND_BOTTOM_LEFT :
            facingDir == new Vector2(-1, 0).normalized ? DIR_IND_LEFT :
            facingDir == new Vector2(-1, ratio).normalized ? DIR_IND_TOP_LEFT :
            8;
    }

    public SerialList<int> list = new SerialList<int>();
}
