// The engine's scene files, built in code: the level select, the loading scene and one wall layout
// for the ten game levels. Shared assets (mixers, clips, panel configs, the climber's animator
// controller) are made once per game, as the engine's asset files would be.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using midafen.braneria.ClimberGame;
using RootMotion.FinalIK;
using MusicType = midafen.braneria.ClimberGame.MusicSnapshotsController.MusicType;

namespace Example
{
    /// <summary>
    /// Builds each scene into whatever scene SceneManager is loading when it calls a builder.
    /// Assets are made once, in the constructor. The per-scene fields (_nav, _hud, _energy, _ui,
    /// _prefabs, _holds) are overwritten on every build. _holdByName is never cleared, so a name
    /// made again points at the newest hold.
    /// </summary>
    public class Scenes
    {
        /// <summary>
        /// These names are the build-list keys Game.Start registers. The layers are put on bones
        /// and holds, and Game.Start sets them to collide.
        /// </summary>
        public const string LevelSelect = "Top Level Select", Loading = "Loading";
        public const int LayerClimber = 10, LayerHolds = 11;
        // The wall's foot: the climbing area sits this high in the world.
        public const float Base = 10f;

        // ---- assets ----
        readonly AudioMixer _master, _music, _sfx;
        /// <summary>
        /// _muteSnaps is ordered all on, music off, SFX off, all off, and Common reads it by index
        /// 0 to 3. _musicSnaps is indexed by MusicType value. _sfxSnaps is ordered default,
        /// raining, not raining, which matches the indices 0, 1 and 2 that BuildPoolsAndSounds
        /// gives SFXSnapshotsController.
        /// </summary>
        readonly AudioMixerSnapshot[] _muteSnaps, _musicSnaps, _sfxSnaps;
        /// <summary>
        /// One clip per name. Every source asking for the same name shares that clip.
        /// </summary>
        readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Every scene's NavigationController gets these four configs, so all scenes share them.
        /// </summary>
        readonly PanelConfigScriptableObject _pause, _win, _lose, _setting;
        /// <summary>
        /// Shared by every climber this Scenes builds.
        /// </summary>
        readonly RuntimeAnimatorController _climberAnim;

        public Scenes()
        {
            _master = Mixer("MasterMixer");
            // Each snapshot sets -80 on the group its name says is off. The first snapshot made on
            // a mixer becomes its current one, so the master mixer starts at "All On 11".
            _muteSnaps = new[] { Snap(_master, "All On 11", 0, 0), Snap(_master, "BGM Off 10", -80, 0),
                Snap(_master, "SFX Off 01", 0, -80), Snap(_master, "All Off 00", -80, -80) };
            _music = Mixer("MusicMixer");
            // Seven slots indexed by MusicType value. A value outside 0 to 6 would throw
            // IndexOutOfRangeException, and any slot no value fills stays null. Enum.GetValues
            // returns values in ascending order, so the lowest non-INVALID type becomes the music
            // mixer's current snapshot.
            _musicSnaps = new AudioMixerSnapshot[7];
            foreach (MusicType t in Enum.GetValues(typeof(MusicType)))
                if (t != MusicType.INVALID) _musicSnaps[(int)t] = Snap(_music, t.ToString(), 0, 0);
            _sfx = Mixer("SFXMixer");
            // DEFAULT is made first, so it becomes the SFX mixer's current snapshot.
            _sfxSnaps = new[] { Snap(_sfx, "DEFAULT", 0, 0), Snap(_sfx, "RAINING", 0, 0), Snap(_sfx, "NOT_RAINING", 0, 0) };

            // Pause and settings soften audio and set time scale to zero when shown. Win and lose
            // do neither. Win shows after a 2 s delay on a clear white background, lose after 1.5
            // s on 70% black.
            _pause = Panel(PanelConfigScriptableObject.PanelType.PAUSE, true, true, menu: true, resume: true, tryAgain: true,
                video: true, toggles: true, delay: 0f, bg: new Color(0f, 0f, 0f, 0.5f));
            _setting = Panel(PanelConfigScriptableObject.PanelType.SETTING, true, true, resume: true, toggles: true,
                delay: 0f, bg: new Color(0f, 0f, 0f, 0.5f));
            _win = Panel(PanelConfigScriptableObject.PanelType.WIN, false, false, menu: true, next: true, photo: true,
                video: true, delay: 2f, bg: new Color(1f, 1f, 1f, 0f));
            _lose = Panel(PanelConfigScriptableObject.PanelType.LOSE, false, false, menu: true, tryAgain: true, photo: true,
                delay: 1.5f, bg: new Color(0f, 0f, 0f, 0.7f));

            // One state per final animation type, each with the clip events ClimberAnimationHandler answers.
            _climberAnim = new RuntimeAnimatorController { name = "ClimberFinal", parameterName = ClimberAnimationHandler.PARAM_NAME_ANIM_TYPE };
            // One state per final animation type. Each state's parameter value is the enum's
            // integer and its length is 3 s. The events fire at 0.3, 0.9, 1.5 and 2.2 s and call
            // handler methods by name, so each name must stay exactly as the handler spells it.
            // Every state gets its own standing-up behaviour instance.
            foreach (ClimberAnimationHandler.CLIMBER_ANIM_TYPE t in Enum.GetValues(typeof(ClimberAnimationHandler.CLIMBER_ANIM_TYPE)))
            {
                var s = new AnimatorState { name = t.ToString(), parameterValue = (int)t, length = 3f };
                foreach (var (time, fn) in new[] { (0.3f, "AnimHandReleaseFired"), (0.9f, "AnimOnFootFired"),
                             (1.5f, "AminOnPeakHightFired"), (2.2f, "AnimOnStanding") })
                    s.events.Add(new UnityEngine.AnimationEvent { time = time, functionName = fn });
                s.behaviours.Add(ScriptableObject.CreateInstance<AnimStateMachineBehaviourStandingUp>());
                _climberAnim.states.Add(s);
            }
        }

        static AudioMixer Mixer(string name) => new AudioMixer { name = name };

        /// <summary>
        /// Master stays at 0 in every snapshot. Only the music and SFX volumes differ between
        /// snapshots.
        /// </summary>
        static AudioMixerSnapshot Snap(AudioMixer m, string name, float music, float sfx)
        {
            var s = new AudioMixerSnapshot { name = name, audioMixer = m };
            s.values["MasterVolume"] = 0f;
            s.values["MusicVolume"] = music;
            s.values["SFXVolume"] = sfx;
            // Only the first snapshot made for a mixer becomes current. Later ones leave it
            // unchanged.
            if (m.currentSnapshot == null) m.currentSnapshot = s;
            return s;
        }

        /// <summary>
        /// One flag drives both the music and the SFX toggles. The smooth value is 4 for every
        /// panel, and the name reads like "PAUSE Panel".
        /// </summary>
        static PanelConfigScriptableObject Panel(PanelConfigScriptableObject.PanelType type, bool softAudio, bool freeze,
            bool menu = false, bool resume = false, bool next = false, bool tryAgain = false, bool photo = false,
            bool video = false, bool toggles = false, float delay = 0f, Color bg = default)
        {
            var p = ScriptableObject.CreateInstance<PanelConfigScriptableObject>();
            p.name = type + " Panel";
            p.type = type; p.softAudioOnShow = softAudio; p.timeScaleZeroOnShow = freeze;
            p.showBackToMenuButton = menu; p.showResumeButton = resume; p.showNextButton = next; p.showTryAgainButton = tryAgain;
            p.showSharePicture = photo; p.showShareVideo = video; p.showMusicToggle = toggles; p.showSFXToggle = toggles;
            p.delay = delay; p.smooth = 4f; p.bgcolor = bg;
            return p;
        }

        /// <summary>
        /// Makes a mono clip at 22050 Hz with the sample count truncated: 0.5 s gives 11025 samples
        /// and 30 s gives 661500. The first request for a name fixes its length, and later requests
        /// with other lengths get the cached clip.
        /// </summary>
        AudioClip Clip(string name, float seconds = 0.5f)
        {
            if (!_clips.TryGetValue(name, out var c))
                _clips[name] = c = AudioClip.Create(name, (int)(22050 * seconds), 1, 22050, false);
            return c;
        }

        // ---- shapes that repeat ----
        public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, string tag = null, int layer = 0)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent.transform, false);
            g.transform.localPosition = new Vector3(x, y, z);
            if (tag != null) g.tag = tag;
            g.layer = layer;
            return g;
        }

        // AddComponent plus what the engine's serializer gives a scene component: empty arrays,
        // lists, strings and curves instead of null, and instances of serializable field classes.
        public static T Add<T>(GameObject g) where T : Component
        {
            // Engine components are returned as they are. For script components the class chain is
            // walked up to the first engine type.
            var c = g.AddComponent<T>();
            if (typeof(T).Assembly == typeof(GameObject).Assembly) return c;
            for (var k = typeof(T); k != null && k.Assembly != typeof(GameObject).Assembly; k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only writable fields that are public or marked [SerializeField], and are
                    // still null after the constructor, get filled. Initialiser values are kept.
                    // Value-type fields are never null, so they are skipped.
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
                    var t = f.FieldType;
                    // Arrays become empty, so an int[] becomes int[0], and strings become "".
                    // Engine-object, abstract, interface and delegate fields stay null. Curves
                    // become a new AnimationCurve. Serializable classes and List<> become new
                    // instances when they have a parameterless constructor.
                    object v = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                        : t == typeof(string) ? ""
                        : typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) ? null
                        : t == typeof(AnimationCurve) ? new AnimationCurve()
                        : (t.IsSerializable || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) && t.GetConstructor(Type.EmptyTypes) != null
                            ? Activator.CreateInstance(t) : null;
                    if (v != null) f.SetValue(c, v);
                }
            return c;
        }

        static GameObject Ui(string name, GameObject parent, float x = 0, float y = 0, string tag = null)
        {
            // UI objects go on layer 5. The position is set after the RectTransform is added. Tap
            // uses the position of a RectTransform object directly as screen coordinates, so x and
            // y here are tap coordinates.
            var g = Obj(name, parent, tag: tag, layer: 5);
            g.AddComponent<RectTransform>();
            g.transform.localPosition = new Vector3(x, y, 0);
            return g;
        }

        static Text Label(string name, GameObject parent, string text, float x = 0, float y = 0, string tag = null)
        {
            var t = Add<Text>(Ui(name, parent, x, y, tag));
            t.text = text;
            return t;
        }

        static Image Img(string name, GameObject parent, Color color, float x = 0, float y = 0, string tag = null)
        {
            var i = Add<Image>(Ui(name, parent, x, y, tag));
            i.color = color;
            return i;
        }

        /// <summary>
        /// A white image carrying a Button, with a child Text named "Text" holding the caption. The
        /// fader flag adds a ButtonFader as well.
        /// </summary>
        static Button Btn(string name, GameObject parent, string text, float x, float y, bool fader = false)
        {
            var img = Img(name, parent, Color.white, x, y);
            var b = Add<Button>(img.gameObject);
            Label("Text", b.gameObject, text);
            if (fader) Add<ButtonFader>(b.gameObject);
            return b;
        }

        /// <summary>
        /// Toggles start switched on, with a child label named "Label".
        /// </summary>
        static Toggle Tgl(string name, GameObject parent, string text, float x, float y)
        {
            var t = Add<Toggle>(Ui(name, parent, x, y));
            t.isOn = true;
            Label("Label", t.gameObject, text);
            return t;
        }

        /// <summary>
        /// The box is sized in local units and is solid unless trigger is set.
        /// </summary>
        static BoxCollider Box(GameObject g, float sx, float sy, float sz, bool trigger = false)
        {
            var b = Add<BoxCollider>(g);
            b.size = new Vector3(sx, sy, sz);
            b.isTrigger = trigger;
            return b;
        }

        /// <summary>
        /// The source's object and clip share one name, so two sources with the same name also
        /// share a clip.
        /// </summary>
        AudioSource Source(string name, GameObject parent, float seconds = 0.5f, bool loop = false)
        {
            var s = Add<AudioSource>(Obj(name, parent));
            s.clip = Clip(name, seconds);
            s.loop = loop;
            return s;
        }

        /// <summary>
        /// The source keeps its 0.5 s clip under the bare name. The round robin gets separate 0.4 s
        /// clips named "name 1" to "name n". Volume ranges from 0.8 to 1, pitch from 0.9 to 1.1 and
        /// pan from -0.2 to 0.2.
        /// </summary>
        RoundRobinAudioSource RoundRobin(string name, GameObject parent, int clips)
        {
            var s = Source(name, parent);
            var rr = Add<RoundRobinAudioSource>(s.gameObject);
            rr.clips = new AudioClip[clips];
            for (int i = 0; i < clips; i++) rr.clips[i] = Clip(name + " " + (i + 1), 0.4f);
            rr.volMin = 0.8f; rr.volMax = 1f; rr.pitchMin = 0.9f; rr.pitchMax = 1.1f; rr.panLeftMin = -0.2f; rr.panRightMax = 0.2f;
            return rr;
        }

        // A pool on `host` whose poolable template (an effect with a particle system) waits under the inactive prefab root.
        static T Pool<T>(GameObject host, GameObject prefabs, string poolName, int size, Action<GameObject> dress = null) where T : ObjectPoolBase
        {
            // The template is named after the pool and sits under the prefab root. BuildGame makes
            // that root inactive, so templates never run in the scene themselves. Several pools on
            // one host are separate components.
            var tpl = Obj(poolName, prefabs);
            var p = Add<T>(host);
            p.poolablePrefab = Add<PoolableGameObject>(tpl);
            p.poolName = poolName;
            p.poolSize = size;
            // Particle pools get a particle system and a renderer on their template. dress runs
            // after this, so it can add more components to the same template.
            if (typeof(ParticleEffectPool).IsAssignableFrom(typeof(T)))
            {
                Add<ParticleSystem>(tpl);
                Add<MeshRenderer>(tpl); // stands for the particle renderer, so the effect counts as in view
            }
            dress?.Invoke(tpl);
            return p;
        }

        // ---- every scene ----
        NavigationController _nav;
        /// <summary>
        /// Set by Common. BuildGame reads _energy, and BuildZonesAndScenery reads _ui, so Common
        /// must run before both in a game build.
        /// </summary>
        HUDCanvasController _hud;
        EnergyBarController _energy;
        GameObject _ui;

        /// <summary>
        /// game selects the camera (close behind the wall at Base + 1.3 with a CameraController, or
        /// at the origin 10 back), the initial music (IDLE or HOME), and nothing else. The rest of
        /// the layout is the same in both kinds of scene.
        /// </summary>
        void Common(bool game)
        {
            _nav = Add<NavigationController>(Obj("NavigationController"));
            // Every scene receives the same four panel configs made in the constructor.
            _nav.pausePanelConfig = _pause; _nav.youWinPanelConfig = _win; _nav.youLosePanelConfig = _lose; _nav.settingPanelConfig = _setting;
            Add<CanvasController>(Obj("CanvasController"));
            var amc = Add<AudioMixerController>(Obj("AudioMixerController"));
            amc.masterMixer = _master;
            // The snapshot indices follow the order of _muteSnaps.
            amc.snapshotAllOn11 = _muteSnaps[0]; amc.snapshotBGMOff10 = _muteSnaps[1]; amc.snapshotSFXOff01 = _muteSnaps[2]; amc.snapshotAllOff00 = _muteSnaps[3];
            Add<AdsManager>(Obj("AdsManager"));
            Add<TouchStaticSingleton>(Obj("TouchStaticSingleton"));
            Add<UserEngagement>(Obj("UserEngagement"));
            Add<InputSettings>(Obj("InputSettings"));
            Add<QASetup>(Obj("QASetup"));
            Add<VideoCaptureStarter>(Obj("VideoCaptureStarter"));

            // The MainCamera tag lets Camera.main find this camera, and Tap uses it to project
            // world objects.
            var cam = Obj("Main Camera", null, 0f, game ? Base + 1.3f : 0f, game ? -4f : -10f, "MainCamera");
            Add<Camera>(cam);
            if (game) Add<CameraController>(cam);

            var music = Obj("Music");
            var msc = Add<MusicSnapshotsController>(music);
            msc.snapshots = _musicSnaps;
            // Each index is the MusicType value, matching how _musicSnaps is filled.
            msc.snapshotSilenceIndex = (int)MusicType.SILENCE; msc.snapshotHomeIndex = (int)MusicType.HOME;
            msc.snapshotIdleIndex = (int)MusicType.IDLE; msc.snapshotChaseIndex = (int)MusicType.CHASE;
            msc.snapshotFearIndex = (int)MusicType.FEAR; msc.snapshotGameOverIndex = (int)MusicType.GAME_OVER;
            msc.snapshotYouWinIndex = (int)MusicType.YOU_WIN;
            Add<InitialMusicChooser>(music).initMusic = game ? MusicType.IDLE : MusicType.HOME;
            // One controller per listed type, each with a 30 s track. The track loops except for
            // GAME_OVER and YOU_WIN. SILENCE gets no track.
            foreach (MusicType t in new[] { MusicType.HOME, MusicType.IDLE, MusicType.CHASE, MusicType.FEAR, MusicType.GAME_OVER, MusicType.YOU_WIN })
            {
                var m = Add<MultipleAudioSourceController>(Obj("Music " + t, music));
                m.type = t;
                Source("Music " + t + " track", m.gameObject, 30f, loop: t != MusicType.GAME_OVER && t != MusicType.YOU_WIN);
            }

            // The UI.
            var ui = _ui = Ui("UI", null);
            // The UI root has no Canvas of its own. Each group below it carries its own.
            Add<EnableUIOnStart>(ui);
            // Scripts find these objects by tag, so the tag constants matter more than the names.
            var hudGo = Ui("HUD", ui, tag: ClimberGameTags.HUD_CANVAS_CONTROLLER);
            _hud = Add<HUDCanvasController>(hudGo);
            var hudText = Add<HUDTextController>(hudGo);
            var canvasUi = Ui("Canvas UI", hudGo, tag: ClimberGameTags.CANVAS_UI);
            _hud.canvasUI = Add<Canvas>(canvasUi);
            Add<CanvasGroup>(canvasUi);
            Add<CanvasFader>(canvasUi).initShown = true;
            // Pause and settings sit at the same screen point, 700,1280. A tap targets them by
            // name, not by place.
            _hud.buttonPause = Btn("buttonPause", canvasUi, "II", 700, 1280, fader: true);
            _hud.buttonSetting = Btn("buttonSetting", canvasUi, "Settings", 700, 1280, fader: true);
            // The height and level-name texts start empty and are filled at run time.
            hudText.uiTextHeight = Label("HeightText", canvasUi, "", 375, 1280);
            hudText.uiTextLevelName = Label("LevelNameText", canvasUi, "", 375, 1240);
            // Both the ammo background and the text are tagged, so the ammo display is reached by
            // tag.
            var ammoBg = Img("AmmoBackground", canvasUi, Color.gray, 60, 1280, ClimberGameTags.UI_AMMO_TEXT_BGROUND);
            Label("AmmoText", ammoBg.gameObject, "", 0, 0, ClimberGameTags.UI_AMMO_TEXT);
            var canvasBar = Ui("Canvas Energy Bar", hudGo, tag: ClimberGameTags.CANVAS_ENERGY_BAR);
            _hud.canvasEnegyBar = Add<Canvas>(canvasBar);
            Add<CanvasGroup>(canvasBar);
            Add<CanvasFader>(canvasBar).initShown = true;
            // The bar's container sits at 375,1180, just under the HUD texts.
            _energy = Add<EnergyBarController>(Ui("EnergyBarController", canvasBar, 375, 1180));
            var bar = Ui("Energy Bar", _energy.gameObject);
            _energy.energyBar = Add<EnergyBar>(bar);
            _energy.energyBarBase = Add<EnergyBarBase>(bar);
            _energy.text = Label("EnergyText", _energy.gameObject, "Energy");

            // Overlay objects are named after their tag constants. A "tap" command therefore uses
            // a constant's value as the object name.
            var overlay = Ui("Overlay", ui, tag: ClimberGameTags.UI_OVERLAY_ELMENTS);
            Add<Canvas>(overlay);
            var o = Add<OverlaidUICanvasController>(overlay);
            // The panel image is clear. The buttons and toggles on it are placed relative to it.
            o.uiPanel = Img(ClimberGameTags.PANEL_UI, overlay, Color.clear, 375, 667);
            var panel = o.uiPanel.gameObject;
            o.toggleMusic = Tgl(ClimberGameTags.TOGGLE_MUSIC, panel, "Music", -150, 300);
            o.toggleSFX = Tgl(ClimberGameTags.TOGGLE_SFX, panel, "SFX", 150, 300);
            o.buttonResume = Btn(ClimberGameTags.BUTTON_RESUME, panel, "Resume", 0, 150);
            o.buttonNext = Btn(ClimberGameTags.BUTTON_NEXT, panel, "Next", 0, 50);
            o.buttonTryAgain = Btn(ClimberGameTags.BUTTON_TRY_AGAIN, panel, "Try again", 0, -50);
            o.buttonBackToMenu = Btn(ClimberGameTags.BUTTON_BACK_TO_MENU, panel, "Menu", 0, -150);
            o.buttonPhotoShare = Btn(ClimberGameTags.BUTTON_PHOTO_SHARE, panel, "Photo", -150, -300);
            o.imgVideoButtonSep = Img(ClimberGameTags.IMAGE_VIDEO_V_BAR, panel, Color.white, -75, -300);
            o.buttonVideoShare = Btn(ClimberGameTags.BUTTON_VIDEO_SHARE, panel, "Video", 0, -300);
            o.buttonMic = Btn(ClimberGameTags.BUTTON_MIC, panel, "Mic", 150, -300);
            // ColorBlock is a struct, so it is copied, changed and assigned back. The mic button
            // gets the same block, with its half-transparent grey disabled colour.
            var vc = o.buttonVideoShare.colors;
            vc.normalColor = Color.white; vc.disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            o.buttonVideoShare.colors = vc; o.buttonMic.colors = vc;

            var cover = Ui("Canvas Cover Up", ui, tag: ClimberGameTags.CANVAS_COVER_UP);
            Add<Canvas>(cover);
            Add<CanvasGroup>(cover);
            // The cover starts hidden, and its black image fills the screen centre.
            Add<PanelFader>(cover).initShown = false;
            Img("Cover", cover, Color.black, 375, 667);

            // The indicator starts solid red. The blinker's target is the same red at 20% alpha.
            var rec = Img("recIndicator", ui, new Color(1f, 0f, 0f, 1f), 40, 1300, ClimberGameTags.IMAGE_REC_INDICATOR);
            Add<RecIndicatorBlinker>(rec.gameObject).targetColor = new Color(1f, 0f, 0f, 0.2f);
            // The video capture holds a reference to the pointer highlighter.
            var ph = Add<PointerHighlighter>(Ui("PointerHighlighter", ui));
            ph.highlightImg = Img("TouchHighlight", ph.gameObject, new Color(1f, 1f, 0f, 0.6f));
            Add<VideoCapture>(Ui("VideoCapture", ui)).pointerHighlighter = ph;
            var shot = Ui("Screenshot", ui);
            Add<ScreenshotMaker>(shot);
            Add<ScreenshotShare>(shot);
        }

        // ---- scene 0 and 1 ----
        public void BuildLevelSelect() => Common(false);

        /// <summary>
        /// The loading scene gets no common objects, only a camera and the dispatcher.
        /// </summary>
        public void BuildLoading()
        {
            Add<Camera>(Obj("Main Camera", null, 0, 0, -10, "MainCamera"));
            Add<AsyncSceneDispatcher>(Obj("AsyncSceneDispatcher"));
        }

        // ---- a game level ----
        GameObject _prefabs;
        /// <summary>
        /// Made by BuildWall and handed to the game controller's accessor.
        /// </summary>
        HoldsManager _holds;

        /// <summary>
        /// Order matters here. Common sets _energy before health uses it. _prefabs is made and
        /// deactivated before any template is parented to it. BuildWall fills _holdByName before
        /// Setting looks up HoldL0 and HoldR0; the other way round throws KeyNotFoundException.
        /// BuildZonesAndScenery needs the climber and _ui.
        /// </summary>
        public void BuildGame()
        {
            var setup = Add<DifficultySetupBase>(Obj("DifficultySetup"));
            Common(true);
            _prefabs = Obj("Prefabs");
            _prefabs.SetActive(false);

            var gc = Obj("GameController", tag: ClimberGameTags.GAME_CONTROLLER);
            var poserAcc = Add<ClimberPoserAccessor>(gc);
            var holdsAcc = Add<HoldsManagerAccessor>(gc);
            var health = Add<HealthManager>(gc);
            var ammo = Add<AmmoManager>(gc);
            Add<StoneDropper>(gc);
            var heart = Add<HeartBeatSFXController>(gc);
            health.enegyBarController = _energy;
            health.heartBeatController = heart;
            // Ammo has three background and text colour pairs, for normal, low and empty.
            ammo.normalBackground = Color.gray; ammo.lowBackground = new Color(1f, 0.5f, 0f); ammo.emptyBackground = Color.red;
            ammo.normalText = Color.white; ammo.lowText = Color.yellow; ammo.emptyText = Color.black;

            var climber = BuildClimber();
            poserAcc.poser = climber.GetComponent<ClimberPoser>();
            // The look-at target sits 2.2 above the wall's foot and slightly in front of it.
            Obj("LookAtTarget", null, 0, Base + 2.2f, -0.5f, ClimberGameTags.LOOK_AT_TARGET);

            BuildPoolsAndSounds();
            BuildWall();
            holdsAcc.holdsManager = _holds;
            BuildZonesAndScenery(climber);

            // Two difficulty settings; the level's arguments pick one. DifficultySetupBase hides the
            // children of every listed container and then shows those of the chosen setting's.
            var easy = Obj("Easy Specific");
            // Each container is a root object whose children are the setting's own markers.
            var hard = Obj("Hard Specific");
            Obj("EasyBonusFlag", easy, 0.6f, Base + 2.5f, 0.1f);
            Obj("HardCrackedRock", hard, -0.6f, Base + 3.2f, 0.1f);
            // Easy ends with CELEBRATE and has 300 s, 100 health, 3 ammo and height 0. Hard ends
            // with IDLE and has 60 s, 50 health, 0 ammo and height 100.
            setup.gameLevelSettings = new[]
            {
                Setting("Easy", new[] { easy }, ClimberAnimationHandler.CLIMBER_ANIM_TYPE.CELEBRATE, 300f, 100, 3, 0),
                Setting("Hard", new[] { hard }, ClimberAnimationHandler.CLIMBER_ANIM_TYPE.IDLE, 60f, 50, 0, 100),
            };
        }

        /// <summary>
        /// Both settings start with the hands on HoldL0 and HoldR0, and both have empty extra
        /// activate and deactivate lists.
        /// </summary>
        DifficultySetupBase.DifficultySetting Setting(string name, GameObject[] containers, ClimberAnimationHandler.CLIMBER_ANIM_TYPE anim,
            float timeLimit, int health, int ammo, int height) => new DifficultySetupBase.DifficultySetting
        {
            name = name, leftHandInitHold = Hold("HoldL0"), rightHandInitHold = Hold("HoldR0"),
            levelSpecificContainers = containers, finalAnimType = anim, timeLimitSec = timeLimit,
            initHealth = health, initAmmo = ammo, gameHeight = height,
            additionalActivateObjects = new GameObject[0], additionalDeactivateObjects = new GameObject[0],
        };

        /// <summary>
        /// MakeHold fills this map by name, and a repeated name replaces the earlier entry. Hold
        /// throws KeyNotFoundException for any name not yet made.
        /// </summary>
        readonly Dictionary<string, HoldController> _holdByName = new Dictionary<string, HoldController>();
        HoldController Hold(string name) => _holdByName[name];

        // ---- the climber ----
        ClimberController BuildClimber()
        {
            // The outer holder stands at the wall's foot, 0.1 in front. The inner child carries
            // every climber script.
            var outer = Obj("Climber", null, 0, Base, -0.1f);
            Add<HumanoidOuterHolder>(outer);
            var inner = Obj("ClimberInner", outer);
            Add<HumanoidInnerHolder>(inner);
            var cc = Add<ClimberController>(inner);
            var poser = Add<ClimberPoser>(inner);
            var fbik = Add<FullBodyBipedIK>(inner);
            var look = Add<LookAtIK>(inner);
            Add<ClimberAnimationHandler>(inner);
            Add<LookAtOverrider>(inner);
            Add<ClimberFatigue>(inner);
            // Uses the shared controller with one state per final animation type.
            Add<Animator>(inner).runtimeAnimatorController = _climberAnim;
            cc.humanoidOuterHolder = outer.GetComponent<HumanoidOuterHolder>();
            cc.pendulumRagdollOffset = new Vector3(60f, 0f, 0f);
            poser.climber = cc;
            poser.fbik = fbik;
            poser.doHangAtStart = true;
            // Maps reach 0 to weight 0 and reach 1 to weight 0.6.
            poser.armIKReachCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0.6f));

            // The bone chain HangPoseState's paths name; each bone a kinematic body with a box.
            var root = Obj("climber", inner);
            // Bone offsets are local to the parent bone, so hips are 0.95 above the root and each
            // spine piece 0.1 above the one before.
            var hips = Bone<HumanoidHipBone>("hips", root, 0, 0.95f, 0.3f, 0.2f);
            var spine = Bone<HumanoidSpineBone>("spine", hips, 0, 0.1f, 0.28f, 0.1f);
            var spine1 = Bone<Rigidbody>("spine-1", spine, 0, 0.1f, 0.28f, 0.1f);
            var chest = Bone<Rigidbody>("chest", spine1, 0, 0.1f, 0.3f, 0.1f);
            var chest1 = Bone<Rigidbody>("chest-1", chest, 0, 0.1f, 0.3f, 0.1f);
            var head = Bone<HumanoidHeadBone>("head", chest1, 0, 0.3f, 0.2f, 0.25f);
            // FBIK's spine list holds only spine and chest-1. The bones between them are not
            // listed.
            var refs = fbik.references;
            refs.root = root.transform; refs.pelvis = hips.transform; refs.head = head.transform;
            refs.spine = new[] { spine.transform, chest1.transform };
            // sign mirrors the deltoid offset. The other bones give the left and right x offsets
            // directly, and each side uses its own bone component types.
            foreach (var (s, sign) in new[] { ("L", -1f), ("R", 1f) })
            {
                bool left = s == "L";
                var clav = left ? Bone<HumanoidLeftClavicleBone>("clavicle.L", chest1, -0.08f, 0.1f, 0.08f, 0.06f)
                                : Bone<HumanoidRightClavicleBone>("clavicle.R", chest1, 0.08f, 0.1f, 0.08f, 0.06f);
                var delt = Bone<Rigidbody>("deltoid." + s, clav, sign * 0.1f, 0f, 0.06f, 0.06f);
                var upper = left ? Bone<HumanoidLeftUpperArmBone>("upper_arm.L", delt, -0.02f, 0f, 0.07f, 0.1f)
                                 : Bone<HumanoidRightUpperArmBone>("upper_arm.R", delt, 0.02f, 0f, 0.07f, 0.1f);
                var fore = left ? Bone<HumanoidLeftForeArmBone>("forearm.L", upper, -0.05f, 0.28f, 0.06f, 0.1f)
                                : Bone<HumanoidRightForeArmBone>("forearm.R", upper, 0.05f, 0.28f, 0.06f, 0.1f);
                var hand = left ? Bone<HumanoidLeftHandBone>("hand.L", fore, -0.05f, 0.27f, 0.08f, 0.08f)
                                : Bone<HumanoidRightHandBone>("hand.R", fore, 0.05f, 0.27f, 0.08f, 0.08f);
                Add<HandPoser>(hand);
                var thigh = left ? Bone<HumanoidLeftThighBone>("thigh.L", hips, -0.1f, -0.05f, 0.12f, 0.2f)
                                 : Bone<HumanoidRightThighBone>("thigh.R", hips, 0.1f, -0.05f, 0.12f, 0.2f);
                var shin = left ? Bone<HumanoidLeftShinBone>("shin.L", thigh, 0f, -0.42f, 0.1f, 0.2f)
                                : Bone<HumanoidRightShinBone>("shin.R", thigh, 0f, -0.42f, 0.1f, 0.2f);
                var foot = left ? Bone<HumanoidLeftFootBone>("foot.L", shin, 0f, -0.4f, 0.1f, 0.08f)
                                : Bone<HumanoidRightFootBone>("foot.R", shin, 0f, -0.4f, 0.1f, 0.08f);
                // The foot grounder is told which side it is on.
                Add<FootGrounder>(foot).isLeftFoot = left;
                if (left) { refs.leftUpperArm = upper.transform; refs.leftForearm = fore.transform; refs.leftHand = hand.transform; refs.leftThigh = thigh.transform; refs.leftCalf = shin.transform; refs.leftFoot = foot.transform; }
                else { refs.rightUpperArm = upper.transform; refs.rightForearm = fore.transform; refs.rightHand = hand.transform; refs.rightThigh = thigh.transform; refs.rightCalf = shin.transform; refs.rightFoot = foot.transform; }
            }
            // The body mesh sits 0.9 above the root and carries the shader controller.
            var body = Obj("body", root, 0, 0.9f, 0);
            Add<SkinnedMeshRenderer>(body);
            Add<CustomShaderController>(body);

            // The reach triggers are the inner holder's own, so the pendulum copy destroys only its copies.
            var hr = Add<HandReachabilityController>(Obj(HoldController.COLLIDER_NAME_REACHABILE_HANDS, inner));
            // Both reach controllers point at the same poser.
            hr.poser = poser;
            // The hand reach trigger is 2.0 by 2.6 by 1.0 around the inner holder.
            Box(hr.gameObject, 2.0f, 2.6f, 1.0f, true);
            var fr = Add<FeetReachabilityController>(Obj("FeetReachability", inner));
            fr.poser = poser;
            // The foot triggers sit 0.18 left and right. Their names come from HoldController's
            // constants.
            Box(Obj(HoldController.COLLIDER_NAME_REACHABILE_LEFT_FOOT, fr.gameObject, -0.18f), 0.35f, 0.6f, 1.0f, true);
            Box(Obj(HoldController.COLLIDER_NAME_REACHABILE_RIGHT_FOOT, fr.gameObject, 0.18f), 0.35f, 0.6f, 1.0f, true);
            cc.handsReachability = hr;
            cc.feetReachability = fr;

            // Attachments sit at the root, so SetPose's local positions are world ones.
            cc.leftHandAttachement = Add<HandLeftAttachement>(Obj("LeftHandAttachment"));
            // Every attachment is a root object with no parent.
            cc.rightHandAttachement = Add<HandRightAttachement>(Obj("RightHandAttachment"));
            cc.leftFootAttachement = Add<FootLeftAttachement>(Obj("LeftFootAttachment"));
            cc.rightFootAttachement = Add<FootRightAttachement>(Obj("RightFootAttachment"));
            // The four pose transforms are empty children of HandPoses. The edge offsets move each
            // grabbing hand 0.02 toward the viewer.
            var hpd = Add<HandPoseDispatcher>(Obj("HandPoses"));
            hpd.leftHandNeutral = Obj("LeftHandNeutral", hpd.gameObject).transform;
            hpd.leftHandGrabEdge = Obj("LeftHandGrabEdge", hpd.gameObject).transform;
            hpd.rightHandNeutral = Obj("RightHandNeutral", hpd.gameObject).transform;
            hpd.rightHandGrabEdge = Obj("RightHandGrabEdge", hpd.gameObject).transform;
            hpd.leftHandGrabEdgeOffset = new Vector3(0f, 0f, -0.02f);
            hpd.rightHandGrabEdgeOffset = new Vector3(0f, 0f, -0.02f);
            // Both feet share one edge offset and two angles: 30 degrees over an edge and 10
            // degrees on an edge.
            var fpd = Add<FootPoseDispatcher>(Obj("FootPoses"));
            fpd.leftFootGrabEdgeOffset = fpd.rightFootGrabEdgeOffset = new Vector3(0f, 0.05f, -0.08f);
            fpd.leftFootOverEdgeEulerX = fpd.rightFootOverEdgeEulerX = 30f;
            fpd.leftFootOnEdgeEulerX = fpd.rightFootOnEdgeEulerX = 10f;
            cc.handPoseDispatcher = hpd;
            cc.footPoseDispatcher = fpd;
            return cc;
        }

        /// <summary>
        /// Every bone goes on the climber layer. T is added unless it is Rigidbody, because a
        /// Rigidbody is added below in any case. Bodies are kinematic and ignore gravity.
        /// </summary>
        static GameObject Bone<T>(string name, GameObject parent, float x, float y, float width, float depth) where T : Component
        {
            var g = Obj(name, parent, x, y, 0, layer: LayerClimber);
            if (typeof(T) != typeof(Rigidbody)) Add<T>(g);
            var rb = Add<Rigidbody>(g);
            rb.isKinematic = true;
            rb.useGravity = false;
            // Box height is |y| times 0.8, but never below 0.08. Hips (0.95) give 0.76, forearms
            // (0.28) give 0.224, and spine pieces (0.1) and deltoids (0) give 0.08.
            Box(g, width, Math.Max(0.08f, Math.Abs(y) * 0.8f), depth);
            return g;
        }

        // ---- the wall ----
        HoldController MakeHold(string name, GameObject parent, float x, float y, bool highlight = true)
        {
            // Every hold is tagged HOLD on the hold layer. Its position is relative to its parent,
            // so the wall's Base height is added in world space.
            var g = Obj(name, parent, x, y, 0f, ClimberGameTags.HOLD, LayerHolds);
            Add<MeshRenderer>(g);
            Box(g, 0.18f, 0.12f, 0.2f);
            var h = Add<HoldController>(g);
            // The target point is 0.1 in front of the hold.
            h.targetPoint = Obj(name + " Target", g, 0f, 0f, -0.1f).transform;
            h.interactionPointparent = g.transform;
            h.highlight = highlight;
            h.holdHighlightOffset = new Vector3(0f, 0f, -0.15f);
            h.pickupTextColor = Color.white;
            h.pickupTextOffset = new Vector3(0f, 0.25f, 0f);
            // Registering by name is what lets Hold and Setting find a hold later.
            _holdByName[name] = h;
            return h;
        }

        /// <summary>
        /// The vertical spacing between rows of holds.
        /// </summary>
        const float Step = 0.35f;

        void BuildWall()
        {
            // The wall stands at the foot height, so every hold y below is a height above Base.
            var wall = Obj("Wall", null, 0f, Base);
            _holds = Add<HoldsManager>(wall);
            // One pool holds four normal highlight effects and another holds one for the final
            // hold.
            _holds.highlightEffectNormalPool = Pool<ParticleEffectPool>(wall, _prefabs, "Highlight", 4);
            _holds.highlightEffectFinalPool = Pool<ParticleEffectPool>(wall, _prefabs, "HighlightFinal", 1);
            // Rows 0.35 m apart up to the final hold; row 5 is on a wobbly ladder.
            const int rows = 10;
            // The ladder stands where row 5 would be: 2 + 0.35 × 5 = 3.75 above Base.
            var ladder = Obj("Ladder", wall, 0f, 2f + Step * 5, 0f);
            for (int r = 0; r < rows; r++)
            {
                // Row r is at 2 + 0.35r, so row 3 is at 3.05. Row 0 is spread 0.3 to each side and
                // later rows 0.15. Row 5's holds are the ladder's children at local y 0, so they
                // move with it.
                float y = 2f + Step * r, dx = r == 0 ? 0.3f : 0.15f;
                var parent = r == 5 ? ladder : wall;
                MakeHold("HoldL" + r, parent, -dx, r == 5 ? 0f : y);
                MakeHold("HoldR" + r, parent, dx, r == 5 ? 0f : y);
            }
            var lw = Add<LadderWobbler>(ladder);
            // The wobble limits are -4 to 4, with speeds from 0.2 to 1.5.
            lw.minLimit = -4f; lw.maxLimit = 4f; lw.minSpeed = 0.2f; lw.maxSpeed = 1.5f; lw.smooth = 1f;
            // The foot holds sit at 0.05, 0.40, 0.75, 1.10 and 1.45 above Base, 0.15 to each side.
            for (int k = 0; k < 5; k++) // foot holds below the start
            {
                MakeHold("FootL" + k, wall, -0.15f, 0.05f + Step * k);
                MakeHold("FootR" + k, wall, 0.15f, 0.05f + Step * k);
            }
            MakeHold("HoldFar", wall, 1.6f, 3.0f);
            // top is 2 + 0.35 × 10 = 5.5, one step above the last row at 5.15.
            float top = 2f + Step * rows;
            var final = MakeHold("FinalHold", wall, 0f, top);
            var fh = Add<ClimberFinalHold>(final.gameObject);
            // The two peers sit 0.35 to each side, 0.05 below the final hold, and have no
            // highlight.
            fh.leftPeer = MakeHold("FinalPeerL", wall, -0.35f, top - 0.05f, false);
            fh.rightPeer = MakeHold("FinalPeerR", wall, 0.35f, top - 0.05f, false);

            // Pickups: health on HoldR2, ammo on HoldL3, each with its floating text.
            var healthPickup = Pickup("HealthPickup", 20, 0, SFXSingleShotAcessor.Type.HEALTH_UP, "Pickup Health");
            // Gives 5 ammo and no health. The health pickup gives 20 health and no ammo.
            var ammoPickup = Pickup("AmmoPickup", 0, 5, SFXSingleShotAcessor.Type.PICKUP, "Pickup Ammo");
            // The text template lives under the inactive prefab root, and both pickup holds share
            // it.
            var textTpl = Add<PickupTextController>(Obj("PickupText", _prefabs));
            Label("Text", textTpl.gameObject, "");
            Hold("HoldR2").pickupPrefab = healthPickup; Hold("HoldR2").pickupTextPrefab = textTpl; Hold("HoldR2").pickupTextString = "+20 health";
            Hold("HoldL3").pickupPrefab = ammoPickup; Hold("HoldL3").pickupTextPrefab = textTpl;

            // The electric switch on HoldL7: the lever goes down when a hand grabs it.
            var sw = Add<ElectricSwitchController>(Obj("ElectricSwitch", wall, -0.6f, 2f + Step * 7, 0.05f));
            // The lever is a child of the switch, and the switch watches HoldL7.
            sw.lever = Obj("Lever", sw.gameObject, 0.92f, 0f, 0.54f);
            sw.hold = Hold("HoldL7");
            sw.restoreTime = 3f;
        }

        /// <summary>
        /// Pickup prefabs live under the inactive prefab root. effectPoolName must equal a particle
        /// pool name made in BuildPoolsAndSounds, such as "Pickup Health".
        /// </summary>
        PickupController Pickup(string name, int health, int ammo, SFXSingleShotAcessor.Type sound, string effect)
        {
            var g = Obj(name, _prefabs);
            Add<MeshRenderer>(g);
            var p = Add<PickupController>(g);
            p.spinSpeed = 90f; p.spinAxis = Vector3.up; p.objectOffset = new Vector3(0f, 0.15f, -0.15f);
            p.healthPoint = health; p.awardPoint = ammo; p.audioSourceType = sound;
            p.effectPoolName = effect; p.effectOffset = Vector3.zero;
            return p;
        }

        // ---- pools, sounds ----
        void BuildPoolsAndSounds()
        {
            // The falling-stone template is a 0.3 cube with a renderer, a box and a Rigidbody
            // whose settings are left at their defaults.
            var op = Obj("ObjectPool", tag: ClimberGameTags.OBJECT_POOL);
            Add<ObjectPoolManager>(op);
            Pool<GameObjectPool>(op, _prefabs, StoneDropper.OBJ_POOL_FALLING_STONE, 3, tpl =>
            {
                Add<MeshRenderer>(tpl);
                Box(tpl, 0.3f, 0.3f, 0.3f);
                Add<Rigidbody>(tpl);
            });
            var pp = Obj("ParticlePool", tag: ClimberGameTags.PARTICLE_POOL);
            Add<ParticlePoolManager>(pp);
            // Only the two caution pools give their templates a DropStopper.
            Action<GameObject> sign = tpl => Add<DropStopper>(tpl);
            Pool<ParticleEffectPool>(pp, _prefabs, StoneDropper.PARTICLE_POOL_CAUTION, 2, sign);
            Pool<ParticleEffectPool>(pp, _prefabs, StoneDropper.PARTICLE_POOL_CAUTION_W_HINT, 2, sign);
            Pool<ParticleEffectPool>(pp, _prefabs, StoneDropper.PARTICLE_POOL_FALLING_DIRT, 2);
            Pool<ParticleEffectPool>(pp, _prefabs, StoneDropper.PARTICLE_POOL_DROP_ABORT_PUFF, 2);
            // These pool names are the ones the pickups ask for.
            Pool<ParticleEffectPool>(pp, _prefabs, "Pickup Health", 1);
            Pool<ParticleEffectPool>(pp, _prefabs, "Pickup Ammo", 1);

            var sfx = Obj("SFX");
            var one = Add<SFXSingleShotAcessor>(sfx);
            one.stoneHit = Source("Stone hit", sfx); one.stoneShot = Source("Stone shot", sfx); one.shotEmpty = Source("Shot empty", sfx);
            one.pickup = Source("Pickup", sfx); one.voiceAhh = Source("Voice ahh", sfx); one.healthUp = Source("Health up", sfx);
            one.spiderShot = Source("Spider shot", sfx); one.spiderBite = Source("Spider bite", sfx);
            // The heart beat's clip is 0.3 s. The other single-shot clips are 0.5 s.
            one.heartBeatSingle = Source("Heart beat", sfx, 0.3f);
            var rr = Add<SFXRoundRobinAcessor>(sfx);
            // Each round robin gets two or three numbered clips.
            rr.birdChirping = RoundRobin("Bird chirping", sfx, 2); rr.handToHold = RoundRobin("Hand to hold", sfx, 3);
            rr.grounting = RoundRobin("Grunting", sfx, 3); rr.thunder = RoundRobin("Thunder", sfx, 2);
            rr.woodSqueak = RoundRobin("Wood squeak", sfx, 2); rr.stoneCrackling = RoundRobin("Stone crackling", sfx, 2);
            var loop = Add<SFXLoopAcessor>(sfx);
            // The rain and wind sources loop over 10 s clips.
            loop.rain = Source("Rain", sfx, 10f, true); loop.rainHeavy = Source("Rain heavy", sfx, 10f, true); loop.wind = Source("Wind", sfx, 10f, true);
            var rra = Add<RoundRobinAudioSourceAccessor>(sfx);
            // These are the same round-robin components made just above.
            rra.handToHoldAudioRR = rr.handToHold; rra.gruntingAudioRR = rr.grounting;
            var ssc = Add<SFXSnapshotsController>(sfx);
            ssc.snapshots = _sfxSnaps;
            // The indices follow the order of _sfxSnaps.
            ssc.snapshotDefaultIndex = 0; ssc.snapshotRainIndex = 1; ssc.snapshotNotRainIndex = 2;
            Add<InitialSFXChooser>(sfx).type = SFXSnapshotsController.SFXSnapshotType.DEFAULT;
        }

        // ---- zones and the scene behaviours of job 18 ----
        void BuildZonesAndScenery(ClimberController climber)
        {
            // Two trigger strips 3 wide, at 3.0 and 5.1 above Base. The low one has limit 1 and
            // shows a hint; the high one has limit 3.
            var low = Add<StoneDropperSource>(Obj("DropZoneLow", null, 0f, Base + 3.0f, -0.1f));
            Box(low.gameObject, 3f, 0.6f, 1f, true);
            low.limit = 1; low.delay = 0.5f; low.interval = 6f; low.showHint = true;
            var high = Add<StoneDropperSource>(Obj("DropZoneHigh", null, 0f, Base + 5.1f, -0.1f));
            Box(high.gameObject, 3f, 0.6f, 1f, true);
            high.limit = 3; high.delay = 0.5f; high.interval = 6f;
            // The no-drop point is 5.9 above Base, higher than the final hold at 5.5.
            Add<NoDropZone>(Obj("NoDropZone")).noDropPoint = Obj("NoDropPoint", null, 0f, Base + 5.9f, 0f);

            // A 0.4-high strip at 2.6 switches the music to CHASE on enter and back to IDLE on
            // exit.
            var musicZone = Add<SoundSwitchByPlayerPosTrigger>(Obj("MusicZone", null, 0f, Base + 2.6f, -0.1f));
            Add<MeshRenderer>(musicZone.gameObject);
            Box(musicZone.gameObject, 3f, 0.4f, 1f, true);
            musicZone.soundType = SoundSwitchByPlayerPosTrigger.SoundType.Music;
            musicZone.musicTypeOnEnter = MusicType.CHASE; musicZone.musicTypeOnExit = MusicType.IDLE;
            // The rain strip at 3.9 switches the SFX snapshot to RAINING on enter and NOT_RAINING
            // on exit.
            var rainZone = Add<SoundSwitchByPlayerPosTrigger>(Obj("RainZone", null, 0f, Base + 3.9f, -0.1f));
            Add<MeshRenderer>(rainZone.gameObject);
            Box(rainZone.gameObject, 3f, 0.6f, 1f, true);
            rainZone.soundType = SoundSwitchByPlayerPosTrigger.SoundType.SFX;
            rainZone.sfxMixerOnEnter = SFXSnapshotsController.SFXSnapshotType.RAINING;
            rainZone.sfxMixerOnExit = SFXSnapshotsController.SFXSnapshotType.NOT_RAINING;

            // The nest is a trigger carrying a look-at override target.
            var nest = Obj("BirdNest", null, 0.9f, Base + 3.2f, -0.2f);
            Box(nest, 0.5f, 0.5f, 1f, true);
            Add<LookAtOverrideTarget>(nest);

            var swarm = Obj("BugSwarm", null, -1.2f, Base + 3.5f, -0.3f);
            var bugs = Add<FlyingBugs>(Obj("Bugs", swarm));
            bugs.Do3D = true; bugs.sizeX = bugs.sizeY = bugs.sizeZ = 0.3f;
            Add<GeeseRotator>(Obj("Geese", null, 2f, Base + 8f, 3f));
            // The hip target is a child of the climber's outer holder, so it moves with the
            // climber.
            Add<HipTargetSwinger>(Obj("HipTarget", climber.humanoidOuterHolder.gameObject, 0f, 0.95f, -0.3f));
            // The far scenery is 2000 along z. Its guard points at it and lists its mountain
            // child.
            var far = Obj("FarScenery", null, 0f, 0f, 2000f);
            var dwtf = Add<DisableWhenTooFar>(Obj("FarSceneryGuard"));
            dwtf.theTransform = far.transform;
            dwtf.objToBeDeactibated = new[] { Obj("FarMountain", far) };
            // The hint goes on the UI root from Common, so it exists only after Common has run in
            // this build.
            var hintBg = Img("HintBackground", _ui, new Color(0f, 0f, 0f, 0.4f), 375, 100);
            var hint = Label("HintText", hintBg.gameObject, "Tap a hold to climb");
            var blink = Add<TextBlinker>(hint.gameObject);
            blink.speed = 1f; blink.color = Color.yellow;
            // The pause hider lists only the hint background. Its text is a child, so it hides
            // with it.
            Add<HideInPause>(Obj("PauseHider")).objects = new[] { hintBg.gameObject };
            // Has a renderer and a NoRendering component.
            var invisible = Obj("InvisibleWall", null, 2f, Base + 3f, 0f);
            Add<MeshRenderer>(invisible);
            Add<NoRendering>(invisible);
            // The scenery starts inactive and ActivateOnAwake lists it. The birds start inactive
            // and ActivateAfterStart lists them.
            var scenery = Obj("Scenery");
            scenery.SetActive(false);
            Obj("Clouds", scenery, 0f, Base + 9f, 5f);
            Add<ActivateOnAwake>(Obj("ActivateOnAwake")).objects = new[] { scenery };
            var birds = Obj("Birds", null, -2f, Base + 7f, 2f);
            birds.SetActive(false);
            Add<ActivateAfterStart>(Obj("ActivateAfterStart")).objects = new[] { birds };
        }
    }
}
