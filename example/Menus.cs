/*
 * Builds every menu screen of the main scene under the world root and gathers their components in
 * a Menus object for the entry point. Screen makes a turned, centimetre-scaled canvas with a
 * backdrop, and Canvas turns metre positions into its units. Button, SbButton, Star, LevelTexts
 * and Breakdown add the recurring widgets. Each button gets default, hover and disabled sprite
 * children named after it, a 0.8 × 0.35 m box collider and a label. Rows of buttons step 0.9 m
 * apart, leaving 0.1 m gaps between colliders.
 */
using System.Collections.Generic;

using TMPro;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Every screen of the main scene, with its texts and aimable buttons. Buttons are about a metre
    /// apart and carry a box collider, so the menu hand's arc can pick each one out; each has a
    /// unique name (what the host's `point NAME` aims at).
    /// </summary>
    public sealed class Menus
    {
        /// <summary>
        /// Filled in by BuildMenus; noEntitlement stays a bare GameObject because that screen only
        /// carries a localized message and no screen component.
        /// </summary>
        public StartScreen start;
        public WorldSelect worldSelect;
        public LevelSelect levelSelect;
        public PauseScreen pause;
        public Scoreboard scoreboard;
        public LoseScreen lose;
        public InstructionScreen instruction;
        public SettingsMenu settings;
        public PrivacyMenu privacy;
        public StoryScreen story;
        public TutorialComponent tutorial;
        public GameObject noEntitlement;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// Sprites are looked up by the button name plus Default, Hover or Disabled, e.g.
        /// PlayButtonDefault, PlayButtonHover, PlayButtonDisabled.
        /// </summary>
        static T Button<T>(Transform parent, string name, float x, float y) where T : PalazzoButton
        {
            GameObject go = Go(name, parent, Canvas(x, y, 0f));
            var button = go.AddComponent<T>();
            button.defaultSprite = Go("Default", go.transform);
            button.defaultSprite.AddComponent<SpriteRenderer>().sprite = Sprite(name + "Default");
            button.hoverSprite = Go("Hover", go.transform);
            button.hoverSprite.AddComponent<SpriteRenderer>().sprite = Sprite(name + "Hover");
            // Only the default sprite starts visible; the hover and disabled children are switched
            // off.
            button.hoverSprite.SetActive(false);
            button.disabledSprite = Go("Disabled", go.transform);
            button.disabledSprite.AddComponent<SpriteRenderer>().sprite = Sprite(name + "Disabled");
            button.disabledSprite.SetActive(false);
            button.useCollider = true;
            // 80 × 35 × 5 canvas units, which under a screen's 0.01 scale is 0.8 × 0.35 × 0.05 m.
            button.optionalCollider = Box(go, Canvas(0.8f, 0.35f, 0.05f));
            // Every occurrence of "Button" is removed from the name: PlayButton shows Play,
            // LevelButton3 shows Level3, ExitToWorldSelectButton shows ExitToWorldSelect.
            Text(go.transform, "Label", Canvas(0f, 0f, -0.03f), name.Replace("Button", ""));
            return button;
        }

        /// <summary>
        /// A point or size on a screen, given in metres. Screens are canvases in centimetre units, so
        /// a hovered button's push (2 units) moves it 2 cm.
        /// </summary>
        static Vector3 Canvas(float x, float y, float z)
        {
            // Example: Canvas(0.9f, -0.5f, 0f) gives (90, -50, 0), which a parent scaled by 0.01
            // places 0.9 m right and 0.5 m down. The result is only in metres under such a parent.
            return 100.0f * V(x, y, z);
        }

        static ScoreboardButton SbButton(Transform parent, string name, ScoreBoardButtonType type, float x, float y)
        {
            // The button type is set after Button returns, on the component Button created.
            ScoreboardButton b = Button<ScoreboardButton>(parent, name, x, y);
            b.buttonType = type;
            return b;
        }

        static GameObject Screen(Transform parent, string name)
        {
            // Every screen stands 1.6 m up and 2.5 m along z from the world root, turned 180°
            // about y, at scale 0.01, the scale that makes Canvas units centimetres. All screens
            // share this same spot.
            GameObject go = Go(name, parent, V(0f, 1.6f, 2.5f), V(0f, 180f, 0f), 0.01f);
            // The backdrop is 3.6 × 2.2 m and sits 5 units behind the widgets at z 0 and the
            // labels at -3. LevelSelect finds it later by the name Backdrop, so the name must
            // stay.
            Visual(Go("Backdrop", go.transform, Canvas(0f, 0f, 0.05f)), Canvas(3.6f, 2.2f, 0.02f), Mat(name + "Backdrop", new Color(0.1f, 0.2f, 0.4f)));
            return go;
        }

        static PalazzoComponentStar Star(Transform parent, string name, float x, float y, Material dark)
        {
            // Stars are scaled 0.25 inside their parent. Each starts with the dark material and
            // its FX child off, and its audio event is built from the lowercased name, e.g.
            // ScoreStar2 gives scoreboard/scorestar2.
            GameObject go = Go(name, parent, Canvas(x, y, 0f), default(Vector3), 0.25f);
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = dark;
            var star = go.AddComponent<PalazzoComponentStar>();
            star.meshRenderer = renderer;
            star.animator = go.AddComponent<Animator>();
            star.starFX = Go("StarFX", go.transform);
            star.starFX.SetActive(false);
            star.audioEventName = "scoreboard/" + name.ToLowerInvariant();
            return star;
        }

        static Menus BuildMenus(Transform worldRoot, Prefabs p)
        {
            var m = new Menus();

            GameObject start = Screen(worldRoot, "StartScreen");
            Text(start.transform, "Title", Canvas(0f, 0.7f, 0f), "Palazzo");
            m.start = start.AddComponent<StartScreen>();
            // The single play button carries the NextLevel type.
            m.start.buttons = new[] { SbButton(start.transform, "PlayButton", ScoreBoardButtonType.NextLevel, 0f, -0.3f) };

            GameObject worlds = Screen(worldRoot, "WorldSelect");
            m.worldSelect = worlds.AddComponent<WorldSelect>();
            var worldButtons = new List<WorldButton>();
            string[] names = { "Beach", "Cliff", "Snow", "Peak" };
            for (int i = 0; i < 4; ++i)
            {
                // x runs -1.35, -0.45, 0.45, 1.35. Casting the index pairs Beach with WorldType
                // value 0, Cliff with 1, Snow with 2 and Peak with 3.
                WorldButton b = Button<WorldButton>(worlds.transform, names[i] + "Button", -1.35f + 0.9f * i, 0.3f);
                b.buttonType = (WorldType)i;
                b.worldLock = Go("Lock", b.transform);
                // Star count text sits 0.3 m below each world button's centre.
                b.starCountText = Text(b.transform, "Stars", Canvas(0f, -0.3f, 0f));
                worldButtons.Add(b);
            }
            m.worldSelect.worldButtons = worldButtons.ToArray();
            m.worldSelect.buttons = new[] { SbButton(worlds.transform, "SettingsButton", ScoreBoardButtonType.Close, 0f, -0.7f) };

            GameObject levels = Screen(worldRoot, "LevelSelect");
            m.levelSelect = levels.AddComponent<LevelSelect>();
            m.levelSelect.levelName = Text(levels.transform, "LevelName", Canvas(0f, 0.8f, 0f));
            m.levelSelect.levelSelectButtonsRoot = Go("Buttons", levels.transform).transform;
            // Find looks up the child that Screen named Backdrop. If it is renamed, Find returns
            // null and GetComponent throws a NullReferenceException.
            m.levelSelect.backDrop = levels.transform.Find("Backdrop").GetComponent<MeshRenderer>();
            m.levelSelect.darkStar = p.darkStar;
            m.levelSelect.litStar = p.litStar;
            var back = Button<LevelSelectButton>(m.levelSelect.levelSelectButtonsRoot, "ExitToWorldSelectButton", -0.9f, -0.7f);
            back.buttonType = LevelSelectButtonType.ExitToWorldSelect;
            var place = Button<LevelSelectButton>(m.levelSelect.levelSelectButtonsRoot, "PlaceLevelButton", 0.9f, -0.7f);
            place.buttonType = LevelSelectButtonType.PlaceLevel;
            // The live exit button doubles as the level-select button template.
            m.levelSelect.levelSelectButtonPrefab = back;
            m.levelSelect.levelSelectButtons = new List<LevelSelectButton> { back, place };
            m.levelSelect.levelButtons = new List<LevelButton>();
            for (int i = 0; i < 4; ++i)
            {
                // Level buttons use the same four x positions as the world buttons, 0.1 m lower at
                // y 0.2.
                LevelButton b = Button<LevelButton>(levels.transform, "LevelButton" + (i + 1), -1.35f + 0.9f * i, 0.2f);
                // Three stars 0.25 apart under each button, all starting dark.
                b.levelStars = new[] { Star(b.transform, "Star1", -0.25f, -0.3f, p.darkStar), Star(b.transform, "Star2", 0f, -0.3f, p.darkStar), Star(b.transform, "Star3", 0.25f, -0.3f, p.darkStar) };
                b.levelLock = Go("Lock", b.transform);
                b.meshRenderer = b.gameObject.AddComponent<MeshRenderer>();
                b.levelTextDefault = Text(b.transform, "Number", Canvas(0f, 0.1f, -0.03f));
                // The hover number sits one canvas unit nearer than the default number, at -4
                // against -3.
                b.levelTextHover = Text(b.transform, "NumberHover", Canvas(0f, 0.1f, -0.04f));
                b.optionalBossSprite = Go("Boss", b.transform).AddComponent<SpriteRenderer>();
                m.levelSelect.levelButtons.Add(b);
            }
            // The fourth level button, index 3, serves as the boss button.
            m.levelSelect.bossButton = m.levelSelect.levelButtons[3];

            GameObject pause = Screen(worldRoot, "PauseScreen");
            // LevelTexts returns title, level name and description in that order, and the tuple
            // assignment below relies on that order.
            m.pause = pause.AddComponent<PauseScreen>();
            (m.pause.menuTitle, m.pause.levelName, m.pause.levelDescription) = LevelTexts(pause.transform);
            // Four buttons at x -1.35, -0.45, 0.45 and 1.35, the same 0.9 m step as the world row.
            m.pause.buttons = new[]
            {
                SbButton(pause.transform, "PauseLevelSelectButton", ScoreBoardButtonType.LevelSelect, -1.35f, -0.5f),
                SbButton(pause.transform, "PauseRetryButton", ScoreBoardButtonType.Retry, -0.45f, -0.5f),
                SbButton(pause.transform, "PauseNextLevelButton", ScoreBoardButtonType.NextLevel, 0.45f, -0.5f),
                SbButton(pause.transform, "PauseCloseButton", ScoreBoardButtonType.Close, 1.35f, -0.5f),
            };

            GameObject board = Screen(worldRoot, "Scoreboard");
            m.scoreboard = board.AddComponent<Scoreboard>();
            m.scoreboard.levelName = Text(board.transform, "LevelName", Canvas(0f, 0.9f, 0f));
            m.scoreboard.totalScoreText = Text(board.transform, "TotalScore", Canvas(0f, -0.1f, 0f));
            // The three score breakdowns sit at x -0.9, 0 and 0.9 at y 0.2.
            m.scoreboard.pigScore = Breakdown(board.transform, "PigScore", -0.9f);
            m.scoreboard.blockScore = Breakdown(board.transform, "BlockScore", 0f);
            m.scoreboard.unusedBirdScore = Breakdown(board.transform, "UnusedBirdScore", 0.9f);
            // The middle star sits 0.05 m above the outer two, which are 0.4 m to either side.
            m.scoreboard.stars = new[] { Star(board.transform, "ScoreStar1", -0.4f, 0.6f, p.darkStar), Star(board.transform, "ScoreStar2", 0f, 0.65f, p.darkStar), Star(board.transform, "ScoreStar3", 0.4f, 0.6f, p.darkStar) };
            m.scoreboard.darkStar = p.darkStar;
            m.scoreboard.litStar = p.litStar;
            // Three buttons at x -0.9, 0 and 0.9, 0.6 m below the centre.
            m.scoreboard.buttons = new[]
            {
                SbButton(board.transform, "ScoreboardLevelSelectButton", ScoreBoardButtonType.LevelSelect, -0.9f, -0.6f),
                SbButton(board.transform, "ScoreboardRetryButton", ScoreBoardButtonType.Retry, 0f, -0.6f),
                SbButton(board.transform, "ScoreboardNextLevelButton", ScoreBoardButtonType.NextLevel, 0.9f, -0.6f),
            };

            GameObject lose = Screen(worldRoot, "LoseScreen");
            m.lose = lose.AddComponent<LoseScreen>();
            (m.lose.menuTitle, m.lose.levelName, m.lose.levelDescription) = LevelTexts(lose.transform);
            m.lose.buttons = new[]
            {
                SbButton(lose.transform, "LoseLevelSelectButton", ScoreBoardButtonType.LevelSelect, -0.9f, -0.5f),
                SbButton(lose.transform, "LoseRetryButton", ScoreBoardButtonType.Retry, 0f, -0.5f),
                SbButton(lose.transform, "LoseNextLevelButton", ScoreBoardButtonType.NextLevel, 0.9f, -0.5f),
            };

            GameObject instruction = Screen(worldRoot, "InstructionScreen");
            m.instruction = instruction.AddComponent<InstructionScreen>();
            m.instruction.buttons = new[] { SbButton(instruction.transform, "InstructionCloseButton", ScoreBoardButtonType.Close, 0f, -0.6f) };

            GameObject settings = Screen(worldRoot, "SettingsMenu");
            m.settings = settings.AddComponent<SettingsMenu>();
            var settingsButtons = new List<SettingsMenuButton>();
            SettingsMenuButtonType[] types = { SettingsMenuButtonType.Music, SettingsMenuButtonType.Sound, SettingsMenuButtonType.Haptics, SettingsMenuButtonType.Cancel };
            string[] settingNames = { "MusicButton", "SoundButton", "HapticsButton", "SettingsBackButton" };
            for (int i = 0; i < types.Length; ++i)
            {
                // Settings buttons share the four-slot row at y 0, in the order of the types
                // array, which pairs with settingNames by index.
                SettingsMenuButton b = Button<SettingsMenuButton>(settings.transform, settingNames[i], -1.35f + 0.9f * i, 0f);
                b.buttonType = types[i];
                // Only Music, Sound and Haptics get a checkmark child; the Cancel button has none.
                if (types[i] != SettingsMenuButtonType.Cancel)
                {
                    b.optionalCheckmark = Go("Checkmark", b.transform);
                }
                settingsButtons.Add(b);
            }
            m.settings.buttons = settingsButtons.ToArray();

            GameObject privacy = Screen(worldRoot, "PrivacyMenu");
            // The localized text's key is written into its stringID field by name.
            Set(Text(privacy.transform, "PolicyText", Canvas(0f, 0.5f, 0f)).gameObject.AddComponent<EvbeDex.LocalizedText>(), "stringID", "Privacy-Policy");
            m.privacy = privacy.AddComponent<PrivacyMenu>();
            m.privacy.buttons = new[] { SbButton(privacy.transform, "AcceptButton", ScoreBoardButtonType.NextLevel, 0f, -0.6f) };

            GameObject story = Screen(worldRoot, "StoryScreen");
            m.story = story.AddComponent<StoryScreen>();
            m.story.portrait = Go("Portrait", story.transform, Canvas(-1.1f, 0.3f, 0f)).AddComponent<SpriteRenderer>();
            m.story.storyText = Text(story.transform, "StoryText", Canvas(0.4f, 0.3f, 0f));
            m.story.buttons = new[] { SbButton(story.transform, "StoryNextButton", ScoreBoardButtonType.NextLevel, 0f, -0.6f) };

            // Built with Go, not Screen, so the tutorial has no backdrop, no 180° turn and no 0.01
            // scale. Its hint text sits at its origin.
            GameObject tutorial = Go("Tutorial", worldRoot);
            m.tutorial = tutorial.AddComponent<TutorialComponent>();
            m.tutorial.hintText = Text(tutorial.transform, "Hint", Vector3.zero);

            m.noEntitlement = Screen(worldRoot, "NoEntitlementScreen");
            // The no-entitlement screen's only content is a localized message keyed NoEntitlement,
            // at the screen's origin.
            Set(Text(m.noEntitlement.transform, "Message", Vector3.zero).gameObject.AddComponent<EvbeDex.LocalizedText>(), "stringID", "NoEntitlement");
            return m;
        }

        /// <summary>The pause and lose screens' title, level name and level description.</summary>
        static (TextMeshPro, TextMeshPro, TextMeshPro) LevelTexts(Transform screen)
        {
            // Title at 0.8 m, level name at 0.5 m, description at 0.25 m above the screen centre.
            return (Text(screen, "Title", Canvas(0f, 0.8f, 0f)), Text(screen, "LevelName", Canvas(0f, 0.5f, 0f)), Text(screen, "LevelDescription", Canvas(0f, 0.25f, 0f)));
        }

        static ScoreboardBreakdownComponent Breakdown(Transform parent, string name, float x)
        {
            // Each breakdown sits at y 0.2, with its score text at its own origin. It is animated
            // through the ScaleIn trigger on its Animator.
            var b = Go(name, parent, Canvas(x, 0.2f, 0f)).AddComponent<ScoreboardBreakdownComponent>();
            b.scoreText = Text(b.transform, "Score", Vector3.zero);
            b.hasAnimation = true;
            b.anim = b.gameObject.AddComponent<Animator>();
            b.animationTrigger = "ScaleIn";
            return b;
        }
    }
}
