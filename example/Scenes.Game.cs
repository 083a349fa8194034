// The host's game-side scene files: "GameScene" (managers, launcher, camera, walls, in-game screens), each
// level scene that the LevelOrder asset names, the pinata level and the tools scene, as the editor's saved
// scenes would be, with serialized fields set and buttons wired.
using System;
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Framework.GDPR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The scene LevelManager loads for the boss level's bonus round.</summary>
    public const string PinataLevel = "PinataLevel";

    /// <summary>
    /// Level layouts, a row a string from y = 5 down to y = 1, columns x = -2..2, one unit apart: B breakable,
    /// U unbreakable, G glass, T TNT, O obstacle, M moving obstacle. The launcher sits at (0, -5).
    /// </summary>
    static readonly string[][] Layouts =
    {
        new[] { "M...O", "..G..", ".UTB.", ".UBU.", "..B.." },
        new[] { "M...O", ".B.B.", "..T..", ".UBU.", "..B.." },
        new[] { "O...M", "..G..", "BBTBB", ".U.U.", "..B.." },
        new[] { "M...O", ".BGB.", ".UTU.", ".B.BB", "..B.." },
    };

    /// <summary>
    /// Every boss scene in the LevelOrder asset is built from this one grid, under the same letter
    /// and coordinate rules as Layouts; it holds two TNT targets where the regular layouts hold
    /// one.
    /// </summary>
    static readonly string[] BossLayout = { "M...O", ".BGB.", ".BTB.", ".UTU.", "..B.." };

    /// <summary>
    /// Nothing is built here: each scene name is tied to a builder that runs later, when that scene
    /// is loaded. The LevelOrder asset is read now, so assets/LevelOrder.json must exist before any
    /// scene can be registered.
    /// </summary>
    static void RegisterGame()
    {
        Host.RegisterScene("GameScene", BuildGame);
        var order = GameAssets.Get<LevelOrder>("LevelOrder");
        for (var i = 0; i < order.Levels.List.Count; i++)
        {
            // Layouts repeat every four levels, e.g. level index 5 gives 5 % 4 = 1, the second
            // layout. The layout is copied into a local on each pass so each lambda keeps its own
            // grid; capturing i would hand every lambda the loop's final value.
            var layout = Layouts[i % Layouts.Length];
            Host.RegisterScene(order.Levels[i].SceneName, () => BuildLevel(layout, false));
        }
        foreach (var boss in order.BossLevels)
        {
            // Boss scenes take no index, so each one gets BossLayout and the boss flag, which adds
            // the BossShine in BuildLevel.
            Host.RegisterScene(boss.SceneName, () => BuildLevel(BossLayout, true));
        }
        // BuildGame writes this same constant into LevelManager's pinataLevel SceneField, so both
        // names stay in step.
        Host.RegisterScene(PinataLevel, BuildPinata);
        Host.RegisterScene("ToolsScene", BuildTools);
    }

    #region Parts

    static int Layer(string name) => LayerMask.NameToLayer(name);

    /// <summary>
    /// Each call makes a new material copied from the shared blank one and named after its role. A
    /// handler that recolours or swaps one of these leaves the shared blank and every other Mat
    /// untouched.
    /// </summary>
    static Material Mat(string name)
    {
        return new Material(Art.Material) { name = name };
    }

    /// <summary>A mesh child (filter and renderer) as the 3D look of a 2D piece.</summary>
    static MeshFilter MeshChild(string name, Transform parent, Material material = null)
    {
        var go = Kit.Go(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
        // Without a material, the child renders with the shared blank Art.Material itself, not a
        // copy, so such children all share one material instance.
        go.GetComponent<MeshRenderer>().sharedMaterial = material ?? Art.Material;
        var filter = go.GetComponent<MeshFilter>();
        filter.sharedMesh = Art.Mesh;
        return filter;
    }

    /// <summary>A world object at pos with a box collider of size (world units), tagged and layered.</summary>
    static GameObject Box(string name, Transform parent, Vector2 pos, Vector2 size, string tag, string layer, bool trigger = false)
    {
        var go = Kit.Go(name, parent);
        // The position is set in world space after parenting, so the parent's offset does not move
        // the box away from pos.
        go.transform.position = pos;
        go.tag = tag;
        go.layer = Layer(layer);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        // A trigger box reports overlaps and does not stop anything; the level builders use this
        // for breakable targets and BuildGame for the bottom wall.
        box.isTrigger = trigger;
        return go;
    }

    static Rigidbody2D Body(GameObject go, RigidbodyType2D type)
    {
        var body = go.AddComponent<Rigidbody2D>();
        body.bodyType = type;
        return body;
    }

    /// <summary>A screen of the UIHandler: CanvasGroup, MenuFadeHandler of its type, and its handler.</summary>
    static T Panel<T>(string name, Transform parent, UIHandlerType type, List<MenuFadeHandler> uis) where T : BaseUIHandler
    {
        // The MenuFadeHandler goes into uis, which BuildGame later sets as UIHandler's "uis"
        // field, so the list follows the order of the Panel calls. The handler T is added last and
        // its fields are filled later through Kit.Add, which finds this same component.
        var go = Ui(name, parent, typeof(CanvasGroup));
        uis.Add(Kit.Add<MenuFadeHandler>(go, "Type", type));
        return go.AddComponent<T>();
    }

    /// <summary>A button carrying its own handler T, wired to T's method.</summary>
    static T OwnButton<T>(string name, Transform parent, string method, string label) where T : Component
    {
        var go = Ui(name, parent, typeof(Image));
        var handler = go.AddComponent<T>();
        // Kit.Wire looks the method up by name among parameterless instance methods of the handler
        // and its base types; a wrong name throws MissingMethodException while the scene is being
        // built.
        Kit.Wire(go.AddComponent<Button>(), handler, method);
        Text(name + "Text", go.transform, label);
        return handler;
    }

    static ParticleSystem Particles(string name, Transform parent)
    {
        return Kit.Go(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }

    static AnimationCurve Curve(float width)
    {
        // With a single key, the curve gives the same value at every time, so the width stays
        // constant, e.g. Curve(0.1f) is 0.1 throughout.
        var curve = new AnimationCurve();
        curve.AddKey(new Keyframe { value = width });
        return curve;
    }

    #endregion

    #region GameScene

    static void BuildGame()
    {
        var camera = Kit.Go("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        var cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        // An orthographic size of 8 shows 16 units of height, y -8 to 8, with the camera at z -10
        // looking at the play plane at z 0.
        cam.orthographicSize = 8;
        // Kit.Add finds fields by exact name, private or public, on the component and its base
        // types; a misspelled name throws MissingMemberException.
        Kit.Add<Shake>(camera, "shakeAmount", 0.2f, "WillShakeDampen", true);
        camera.AddComponent<ShakeHandler>();
        camera.AddComponent<CameraSizeHandler>();

        var world = Kit.Go("World").transform;
        // The background sits at z 20, behind the pattern wall at z 10, and both sit behind the
        // play plane at z 0.
        Kit.Go("Background", world, typeof(SpriteRenderer), typeof(BackgroundColorHandler)).transform.position = new Vector3(0, 0, 20);
        MeshChild("Background3D", world, Mat("BackgroundMaterial")).gameObject.AddComponent<BackgroundColorHandler3D>();
        var bossBackground = MeshChild("BossBackground", world).gameObject;
        Kit.Add<BackgroundMoveHandler>(bossBackground, "bossMaterial", Mat("BossMaterial"), "moveSpeed", 0.2f);
        var pattern = MeshChild("PatternWall", world).gameObject;
        pattern.transform.position = new Vector3(0, 0, 10);
        var patternHandler = pattern.AddComponent<SelectedPatternHandler>();
        // The side and top walls bounce the aim preview; the bottom one takes what falls.
        foreach (var (name, pos, size) in new[] { ("LeftWall", new Vector2(-5, 0), new Vector2(1, 20)),
                     ("RightWall", new Vector2(5, 0), new Vector2(1, 20)), ("TopWall", new Vector2(0, 8.5f), new Vector2(11, 1)) })
        {
            // Side walls of width 1 at x ±5 span 4.5 to 5.5 on each side; the top wall spans y 8
            // to 9, just above the camera's top edge at 8.
            Box(name, world, pos, size, "Wall", "Wall").AddComponent<SpriteRenderer>().gameObject.AddComponent<BarColorHandler>();
        }
        // The bottom wall spans y -10 to -8, just below the view, and is 60 units wide so it
        // catches anything leaving the bottom. Being a trigger, it takes things in instead of
        // bouncing them.
        Box("BottomWall", world, new Vector2(0, -9), new Vector2(60, 2), "BottomWall", "Wall", true).AddComponent<SpriteRenderer>()
            .gameObject.AddComponent<BarColorHandler>();

        // The GameManager exists from here, but its references are only set near the end, once the
        // camera, pattern, UI, factory and consent banner it points to have been built.
        var gameManager = Kit.Go("GameManager").AddComponent<GameManager>();
        // Kit.Set returns its target, so the nested calls set sceneName, id 201 and
        // canRepeat=false on one SceneField before it becomes LevelManager's pinataLevel.
        Kit.Add<LevelManager>(Kit.Go("LevelManager"), "levelOrder", GameAssets.Get<LevelOrder>("LevelOrder"),
            "pinataLevel", Kit.Set(Kit.Set(Kit.Set(new SceneField(), "sceneName", PinataLevel), "id", 201), "canRepeat", false));
        Kit.Add<LevelColorManager>(Kit.Go("LevelColorManager"), "ColorDetails", GameAssets.Get<LevelColorDetails>("LevelColorDetails"));
        Kit.Add<ComboManager>(Kit.Go("ComboManager"), "comboDetails", GameAssets.Get<ComboDetails>("ComboDetails"));
        var playerHelper = Kit.Go("PlayerHelper").AddComponent<PlayerHelper>();

        var factory = Kit.Go("BallFactory");
        // The factory stands at (0, -5), the launcher position the level layouts are drawn around.
        factory.transform.position = new Vector3(0, -5, 0);
        var sling = Kit.Go("Sling", factory.transform);
        var blob = Kit.Go("Blob", sling.transform);
        var blobLine = Kit.Go("BlobLine", blob.transform, typeof(LineRenderer)).GetComponent<LineRenderer>();
        var holder = Kit.Go("BallHolder", blob.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        var cannonMat = Mat("CannonMaterial");
        // The gun and BallFactory's cannonMat field share one material instance, so a change to
        // one shows on the other. The gun starts switched off.
        var gun = MeshChild("MachineGun", factory.transform, cannonMat).gameObject;
        gun.SetActive(false);
        var aimLine = Kit.Go("AimLine", world);
        var dot = Host.NewPrefab("AimDot").AddComponent<SpriteRenderer>();
        // The blob's line width runs from 0.1 at the shallowest pull to 0.3 at maxDepth 0.5.
        var blobHandler = Kit.Add<AimBlobHandler>(blob, "ballHolderSpriteRenderer", holder, "line", blobLine,
            "minCurve", Curve(0.1f), "maxCurve", Curve(0.3f), "maxDepth", 0.5f);
        var slingHandler = Kit.Add<SlingAnimationHandler>(sling, "blob", blobHandler, "maxShakeStrength", 0.05f);
        var aimLineHandler = Kit.Add<AimLineHandler>(aimLine, "aimBallTemplate", dot, "aimLineMat", Mat("AimLineMaterial"));
        // The aim line object is switched off only after its handler's fields are set, so its
        // references are already in place.
        aimLine.SetActive(false);
        var ballFactory = Kit.Add<BallFactory>(factory, "aimLine", aimLineHandler, "sling", slingHandler, "machineGun", gun.transform,
            "normalBallMat", Mat("NormalBallMaterial"), "fireBallMat", Mat("FireBallMaterial"), "cannonMat", cannonMat);

        var canvas = Ui("GameCanvas", null, typeof(Canvas));
        var c = canvas.transform;
        var uiHandler = canvas.AddComponent<UIHandler>();
        var uis = new List<MenuFadeHandler>();
        var inGame = Panel<InGameUIHandler>("InGame", c, UIHandlerType.InGame, uis);
        var cont = Panel<ContinueUIHandler>("Continue", c, UIHandlerType.Continue, uis);
        var over = Panel<BaseUIHandler>("GameOver", c, UIHandlerType.GameOver, uis);
        over.gameObject.SetActive(false); // a plain screen: nothing hides it on start, so it waits switched off
        var done = Panel<LevelCompletedUIHandler>("LevelCompleted", c, UIHandlerType.LevelCompleted, uis);
        var bonus = Panel<BonusCompletedUIHandler>("BonusCompleted", c, UIHandlerType.BonusCompleted, uis);
        var loading = Panel<LoadingUIHandler>("Loading", c, UIHandlerType.Loading, uis);
        // The list holds the six panels' MenuFadeHandlers in creation order: InGame, Continue,
        // GameOver, LevelCompleted, BonusCompleted, Loading.
        Kit.Set(uiHandler, "uis", uis);
        InGameScreen(inGame);
        ContinueScreen(cont, uiHandler);

        var t = over.transform;
        Text("GameOverText", t, "GAME OVER");
        var best = Ui("HighScoreGroup", t);
        Kit.Add<HighScoreGroupUIHandler>(best, "highScoreText", Text("BestScoreText", best.transform, "0"));
        OwnButton<ReplayButtonHandler>("ReplayButton", t, "OnReplayButtonTap", "REPLAY");
        OwnButton<HomeButton>("HomeButton", t, "OnHomeButtonTap", "HOME");

        t = done.transform;
        var scoreGroup = Ui("ScoreGroup", t);
        var bestGroup = Ui("BestGroup", t);
        Text("BestLabel", bestGroup.transform, "BEST");
        var confetti = Ui("Confetti", t);
        // Panel has already added LevelCompletedUIHandler to this object; Kit.Add gets that
        // component back through GetComponent and only sets its fields, so no second handler
        // appears. The same holds for BonusCompleted, InGame and Continue below.
        Kit.Add<LevelCompletedUIHandler>(done.gameObject, "newBestCrownIcon", Img("NewBestCrown", t),
            "scoreText", Text("ScoreLabel", scoreGroup.transform, "SCORE"), "currentScoreText", Text("CompletedScoreText", scoreGroup.transform, "0"),
            "highScoreText", Text("CompletedBestText", bestGroup.transform, "0"), "levelText", Text("CompletedLevelText", t, "LEVEL 1"),
            "highScoreGroup", bestGroup, "scoreGroup", scoreGroup.GetComponent<RectTransform>(),
            "confettiHandler", Kit.Add<UIConfettiHandler>(confetti, "confettiParticles", Particles("ConfettiParticles", confetti.transform)),
            "scoreAnimation", Pulse(scoreGroup, false));
        Btn("NextButton", t, done, "OnNextLevelButtonTap", "NEXT");
        Btn("DailySpinButton", t, done, "OnDailySpinButton", "SPIN");

        t = bonus.transform;
        Text("BonusTitle", t, "BONUS COMPLETED");
        // The button is made first so the text below can be parented to it and both can be handed
        // to the handler.
        var collectDouble = Btn("CollectDoubleButton", t, bonus, "OnCollectDoubleButtonTap");
        confetti = Ui("BonusConfetti", t);
        Kit.Add<BonusCompletedUIHandler>(bonus.gameObject, "rubyCountText", Text("BonusRubyText", t, "0"),
            "doubleRubiesButtonText", Text("CollectDoubleText", collectDouble.transform, "+0"),
            "confettiHandler", Kit.Add<UIConfettiHandler>(confetti, "confettiParticles", Particles("ConfettiParticles", confetti.transform)),
            "collectDoubleButton", collectDouble, "collectedRubies", Particles("CollectedRubies", t));
        Btn("BonusNextButton", t, bonus, "OnNextLevelButtonTap", "NEXT");

        Text("LoadingText", loading.transform, "Loading...");

        var banner = Ui("ConsentBanner", c, typeof(CanvasGroup), typeof(Image));
        var bannerHandler = banner.AddComponent<ConsentBannerHandler>();
        // The banner's whole area is a button, so a tap anywhere on it calls OnBannerTap on its
        // own handler.
        Kit.Wire(banner.AddComponent<Button>(), bannerHandler, "OnBannerTap");
        Text("ConsentBannerText", banner.transform, "Tap to review your privacy choices");

        // This second Kit.Add on the GameManager's object reuses the component made above and
        // fills in every reference gathered while building.
        Kit.Add<GameManager>(gameManager.gameObject, "MainCamera", cam, "patternHandler", patternHandler, "uiHandler", uiHandler,
            "ballFactory", ballFactory, "playerHelper", playerHelper, "consentBanner", bannerHandler);
        // Art.Fill walks every MonoBehaviour under each of these five roots and puts a blank into
        // each empty serialized sprite, material, mesh, texture, clip, font or mixer-group field.
        foreach (var root in new Component[] { camera.transform, world, gameManager, factory.transform, c })
        {
            Art.Fill(root.gameObject);
        }
    }

    /// <summary>The in-game screen: score, level progress, balls left, currency, skip and extra balls, auto mode, tutorials.</summary>
    static void InGameScreen(InGameUIHandler inGame)
    {
        var g = inGame.transform;
        var top = Ui("TopBar", g, typeof(IPhoneXUIHandler)).transform;
        var progress = Ui("LevelProgress", top).transform;
        var regular = Ui("RegularLevels", progress, typeof(HorizontalLayoutGroup)).transform;
        var barBG = Img("ProgressBarBG", regular);
        barBG.gameObject.AddComponent<UIColorHandler>();
        var currentBG = Img("CurrentLevelBG", regular);
        var nextBG = Img("NextLevelBG", regular);
        var dots = Ui("LevelDots", regular, typeof(HorizontalLayoutGroup)).transform;
        // The dot template gets its RectTransform here, and its Image is added where it is handed
        // over as levelDotTemplate.
        var dotTemplate = Host.NewPrefab("LevelDot");
        dotTemplate.AddComponent<RectTransform>();
        var bossField = Ui("BossLevelField", progress, typeof(HorizontalLayoutGroup)).transform;
        var bossText = Text("BossLevelText", bossField, "BOSS LEVEL");
        Kit.Add<BossTextFadeAnimation>(bossField.gameObject, "bossText", bossText, "swords", Img("Swords", bossField));
        // The boss popup is shown by its animation only.
        var bossIncoming = Ui("BossIncoming", g, typeof(Animator));
        // At zero scale, the player's OnScreen skips this object and its children, so neither show
        // nor click sees the popup until its animation scales it up.
        bossIncoming.transform.localScale = Vector3.zero;
        var ballsLeft = Img("BallsLeft", g);
        var ruby = Img("RubyPanel", top);
        var skip = Btn("SkipButton", g, inGame, "OnSkipButtonTap", "SKIP");
        skip.gameObject.AddComponent<RewardedVideoDisabler>();
        Btn("ExtraBallsButton", g, inGame, "ExtraBallsButtonTap", "+2 BALLS").gameObject.AddComponent<RewardedVideoDisabler>();

        var autoGroup = Ui("AutoModeGroup", g);
        // The handler is added before its buttons so they can be wired to it; Kit.Add below then
        // fills its fields on the same component.
        var auto = autoGroup.AddComponent<AutoModeUIHandler>();
        var autoButton = Btn("AutoModeButton", autoGroup.transform, auto, "OnAutoModeButtonClick", "GUN");
        autoButton.gameObject.SetActive(false);
        Kit.Add<AutoModeUIHandler>(autoGroup, "indicatorImage", Img("AutoModeIndicator", autoGroup.transform),
            "videoFillButton", Btn("VideoFillButton", autoGroup.transform, auto, "OnVideoFillButtonClick", "FILL"), "autoModeButton", autoButton);

        var tutorial = Ui("DragTutorial", g, typeof(CanvasGroup));
        Text("DragTutorialText", tutorial.transform, "DRAG TO SHOOT");
        var autoTutorial = Ui("AutoModeTutorial", g, typeof(CanvasGroup), typeof(AutoModeTutorialHandler));
        Text("AutoModeTutorialText", autoTutorial.transform, "TOUCH TO FIRE");
        // The auto-mode tutorial starts transparent as well as switched off.
        autoTutorial.GetComponent<CanvasGroup>().alpha = 0;
        autoTutorial.SetActive(false);
        var perfect = Ui("PerfectPlay", g);
        Kit.Add<HeadShotController>(perfect, "text", Text("PerfectPlayText", perfect.transform, ""));

        Kit.Add<InGameUIHandler>(inGame.gameObject,
            "ballsLeftText", Text("BallsLeftText", ballsLeft.transform, "x0"), "scoreText", Text("ScoreText", top, "0"),
            "currentLevelText", Text("CurrentLevelText", currentBG.transform, "1"), "nextLevelText", Text("NextLevelText", nextBG.transform, "2"),
            "comboCommentText", Text("ComboText", g, ""), "levelDotTemplate", dotTemplate.AddComponent<Image>(),
            "progressBarBG", barBG, "progressBarFill", Img("ProgressBarFill", barBG.transform), "progressBarHandle", Img("ProgressBarHandle", barBG.transform),
            "currentLevelIndicatorBG", currentBG, "nextLevelIndicatorBG", nextBG,
            "bossIconRegularLevel", Img("BossIcon", regular), "bossIconBossLevel", Img("BossLevelIcon", bossField), "bossLevelText", bossText,
            "bossPopupBG", Img("BossPopupBG", bossIncoming.transform), "bossPopupText", Text("BossPopupText", bossIncoming.transform, "BOSS LEVEL"),
            "currentRubyText", Text("RubyText", ruby.transform, "0"), "levelDotsRoot", dots, "extraBallBonusPos", Ui("ExtraBallBonusPos", g).transform,
            "regularLevelsField", regular.GetComponent<HorizontalLayoutGroup>(), "bossLevelField", bossField.GetComponent<HorizontalLayoutGroup>(),
            "bossIncoming", bossIncoming.GetComponent<Animator>(), "skipButton", skip.gameObject, "ballsLeftContainer", ballsLeft.gameObject,
            "autoModeGroup", autoGroup, "tutorial", tutorial.AddComponent<DragTutorialHandler>(),
            "autoModeTutorial", autoTutorial.AddComponent<DragTutorialHandler>(), "bonusLevelTextColor", new Color(1f, 0.8f, 0f));
    }

    /// <summary>The continue screen: score, level, countdown, continue by video or by heart, and "No thanks".</summary>
    static void ContinueScreen(ContinueUIHandler cont, UIHandler uiHandler)
    {
        var t = cont.transform;
        var fill = Img("CountdownFill", t);
        // The countdown ring is sized to 300 by 300 so its text and particles sit on a visible
        // area.
        fill.rectTransform.sizeDelta = new Vector2(300, 300);
        // No label is passed, so the button's text is made separately as NoThanksText and given to
        // the handler.
        var noThanks = Btn("NoThanksButton", t, cont, "NoThanksButtonTap");
        Kit.Add<ContinueUIHandler>(cont.gameObject, "uiHandler", uiHandler, "noThanksButton", noThanks,
            "currentScoreText", Text("ContinueScoreText", t, "0"), "levelText", Text("ContinueLevelText", t, "LEVEL 1"),
            "countdownText", Text("CountdownText", fill.transform, "5"), "countdownFill", fill,
            "noThanksText", Text("NoThanksText", noThanks.transform, "No thanks"), "countDownParticle", Particles("CountdownParticle", fill.transform),
            "WatchAdToContinueBtn", Btn("WatchAdButton", t, cont, "OnContinueButtonTap", "CONTINUE").gameObject,
            "UseHeartToContinueBtn", Btn("UseHeartButton", t, cont, "UseHeartButtonTap", "USE A HEART").gameObject);
    }

    #endregion

    #region Levels

    /// <summary>A level scene: its LevelHandler, targets and obstacles from the layout; a boss level adds its shine.</summary>
    static void BuildLevel(string[] layout, bool boss)
    {
        var root = Kit.Go(boss ? "BossLevel" : "Level");
        var targetsRoot = Kit.Go("Targets", root.transform).transform;
        var obstaclesRoot = Kit.Go("Obstacles", root.transform).transform;
        var targets = new List<TargetHandler>();
        var obstacles = new List<ObstacleHandler>();
        for (var row = 0; row < layout.Length; row++)
        {
            for (var col = 0; col < layout[row].Length; col++)
            {
                var kind = layout[row][col];
                // Column 0 maps to x -2 and row 0 to y 5, so in "M...O" the M lands at (-2, 5) and
                // the O at (2, 5).
                var pos = new Vector2(col - 2, 5 - row);
                if (kind == 'O' || kind == 'M')
                {
                    obstacles.Add(Obstacle(obstaclesRoot, pos, kind == 'M'));
                }
                else if (kind != '.')
                {
                    // Every letter other than '.', O or M becomes a target; Target treats any
                    // letter besides U, G and T as a plain breakable one.
                    targets.Add(Target(targetsRoot, pos, kind));
                }
            }
        }
        // Regular levels pass a null bossShine to the LevelHandler.
        GameObject shine = null;
        if (boss)
        {
            shine = Kit.Go("BossShine", root.transform);
            OneShot(shine, 2f);
            shine.AddComponent<BossShine>();
        }
        // Kit.Set turns the target and obstacle lists into whatever list or array type each field
        // holds.
        Kit.Add<LevelHandler>(root, "minBallToCompleteLevel", 2, "ballCount", 5, "bossShine", shine, "Targets", targets, "Obstacles", obstacles);
        Art.Fill(root);
    }

    static TargetHandler Target(Transform parent, Vector2 pos, char kind)
    {
        // Only U is unbreakable; B, G and T are breakable, and breakable boxes are made as
        // triggers.
        var breakable = kind != 'U';
        var go = Box(kind == 'G' ? "GlassTarget" : kind == 'T' ? "TNTTarget" : breakable ? "Target" : "UnbreakableTarget",
            parent, pos, new Vector2(0.8f, 0.8f), "Target", "SleepingTarget", breakable);
        var mesh = MeshChild("Mesh", go.transform);
        go.AddComponent<SpriteRenderer>();
        // The kinematic body keeps the target in place under physics while still letting it report
        // contacts.
        Body(go, RigidbodyType2D.Kinematic);
        go.AddComponent<AutoDestroyer>();
        TargetHandler target;
        if (breakable)
        {
            target = Kit.Add<BreakableTarget>(go, "isTnt", kind == 'T');
        }
        else
        {
            go.AddComponent<ColorFade>();
            target = go.AddComponent<UnbreakableTarget>();
        }
        if (kind == 'T')
        {
            // A blast radius of 1.5 reaches neighbours one unit away, diagonals included (√2 ≈
            // 1.41), but not those two units away.
            Kit.Add<PowerUpTNT>(go, "blastRadius", 1.5f, "blastForce", 300f);
        }
        // Every breakable kind, B, G and T alike, gets ObjectTargetType.Glass; only U gets Normal.
        return Kit.Add<TargetHandler>(go, "Type", breakable ? ObjectTargetType.Glass : ObjectTargetType.Normal, "childMesh", mesh);
    }

    static ObstacleHandler Obstacle(Transform parent, Vector2 pos, bool moving)
    {
        // Moving and fixed obstacles differ by tag and name but share the Obstacle layer.
        var go = Box(moving ? "MovingObstacle" : "Obstacle", parent, pos, new Vector2(0.8f, 0.8f), moving ? "MovingObstacle" : "Obstacle", "Obstacle");
        var mesh = MeshChild("Mesh", go.transform);
        if (moving)
        {
            Body(go, RigidbodyType2D.Kinematic);
            // Only moving obstacles get a kinematic body and a StepMover.
            Kit.Add<StepMover>(go, "moveByX", 1f, "moveByY", 0.5f, "stepDuration", 0.5f, "stepDelay", 0.25f);
        }
        return Kit.Add<ObstacleHandler>(go, "childMesh", mesh);
    }

    #endregion

    #region Pinata

    static void BuildPinata()
    {
        var root = Kit.Go("PinataManager");
        Kit.Add<PinataManager>(root, "rainbowPinataMat", Mat("RainbowPinataMaterial"), "pinataFlashMat", Mat("PinataFlashMaterial"),
            "pinataTemplates", new List<PinataHandler> { PinataTemplate() }, "WillLoad", true);
        Art.Fill(root);
    }

    /// <summary>The pinata prefab: hanging body and collider, rope to an anchor, brick spawn points, particles, tap tutorials.</summary>
    static PinataHandler PinataTemplate()
    {
        var root = Host.NewPrefab("Pinata");
        var t = root.transform;
        var pinata = Kit.Go("PinataBody", t);
        // The body hangs 2.5 units above the prefab root; the rope's anchor is at 8, and the rope
        // starts 1.5 above the body.
        pinata.transform.localPosition = new Vector3(0, 2.5f, 0);
        var body = Kit.Go("PinataCollider", pinata.transform);
        var mesh = MeshChild("PinataMesh", body.transform, Mat("PinataMaterial"));
        var rope = Kit.Go("Rope", body.transform);
        rope.transform.localPosition = new Vector3(0, 1.5f, 0);
        var ropeMesh = MeshChild("RopeMesh", rope.transform).gameObject;
        var anchor = Kit.Go("RopeAnchor", t);
        anchor.transform.localPosition = new Vector3(0, 8, 0);
        var bricks = Kit.Go("Bricks", t);
        var spawnPoints = new List<Transform>();
        for (var i = 0; i < 5; i++)
        {
            var point = Kit.Go("BrickSpawn" + i, body.transform).transform;
            // The five spawn points lie half a unit apart, at x -1, -0.5, 0, 0.5 and 1, turned 40,
            // 20, 0, -20 and -40 degrees, so bricks fan outwards.
            point.localPosition = new Vector3(i - 2, 0, 0) * 0.5f;
            point.localRotation = Quaternion.Euler(0, 0, 40 - 20 * i);
            spawnPoints.Add(point);
        }
        var hit = Particles("PinataHitParticle", body.transform);
        var explode = Particles("PinataExplodeParticle", body.transform);
        var taps = Kit.Go("TapTutorials", t);
        var tapList = new List<TapTutorialHandler>();
        for (var i = 0; i < 3; i++)
        {
            var tap = Kit.Go("TapTutorial" + i, taps.transform);
            // The three tap prompts sit at x -1, 0 and 1, one unit nearer the camera than the
            // pinata.
            tap.transform.localPosition = new Vector3(i - 1, 1.5f, -1);
            var sprite = Kit.Go("TapHand", tap.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            var text = Kit.Go("TapText", tap.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
            text.text = "TAP!";
            tapList.Add(Kit.Add<TapTutorialHandler>(tap, "tapSpriteRenderer", sprite, "tapText", text));
        }

        body.tag = "Target";
        body.layer = Layer("Pinata");
        // The collider goes on PinataCollider, the object tagged Target and put on the Pinata
        // layer, not on the prefab root.
        var collider = body.AddComponent<CircleCollider2D>();
        collider.radius = 1.5f;
        Kit.Add<PinataRopeHandler>(ropeMesh, "anchorPoint", anchor.transform);
        // PinataHandler is added before the collision handler so that one can point at it; the
        // Kit.Add below reuses it.
        var handler = root.AddComponent<PinataHandler>();
        Kit.Add<PinataCollisionHandler>(body, "pinataHandler", handler);
        Kit.Add<PinataHandler>(root, "brickSpawnPoints", spawnPoints, "bricksParent", bricks.transform, "pinata", pinata,
            "pinataMesh", mesh.transform, "rope", rope.transform, "pinataCollider", collider, "pinataHitParticle", hit,
            "pinataExplodeParticle", explode, "cracksMaterial", Mat("CracksMaterial"),
            "tapTutorials", Kit.Add<TapTutorialsHandler>(taps, "tapTutorials", tapList));
        Art.Fill(root);
        // The handler is returned so BuildPinata can put it into PinataManager's pinataTemplates
        // list.
        return handler;
    }

    #endregion

    #region Tools

    /// <summary>The tools no screen opens: palette editor, in-app browser page and script, next level.</summary>
    static void BuildTools()
    {
        // The palette editor reads the palettes from the game's colour manager; outside the game it brings its own.
        if (UnityEngine.Object.FindObjectOfType<LevelColorManager>() == null)
        {
            // This guard keeps a second LevelColorManager out when the tools scene is loaded on
            // top of GameScene.
            Kit.Add<LevelColorManager>(Kit.Go("LevelColorManager"), "ColorDetails", GameAssets.Get<LevelColorDetails>("LevelColorDetails"));
        }
        var canvas = Ui("ToolsCanvas", null, typeof(Canvas));
        var c = canvas.transform;

        var editor = Ui("ColorOverride", c);
        var colors = editor.AddComponent<ColorOverrideHandler>();
        var e = editor.transform;
        var dropdown = Ui("PaletteDropdown", e).AddComponent<TMP_Dropdown>();
        dropdown.captionText = Text("PaletteLabel", dropdown.transform, "");
        // AddListener on onValueChanged binds the dropdown's new index to OnDropDownChange.
        dropdown.onValueChanged.AddListener(colors.OnDropDownChange);
        Kit.Set(colors, "Dropdown", dropdown);
        foreach (var name in new[] { "Background", "BossStar", "Bar", "UI", "Target1", "Target2", "LevelBarCurrent", "LevelBarNext",
                     "LevelBarBG", "LevelDotsPassed", "LevelDotsCurrent", "LevelDotsNext", "BossProgressBar", "BossPopupBG", "BossPopupText",
                     "AimBlob", "AimDots", "AimHighlight" })
        {
            // Handler names come from the swatch name, e.g. "Bar" wires to OnBarColorClick, while
            // AimHighlight alone wires to OnAimHighlightClick; a missing method stops the build.
            var swatch = Btn(name + "Swatch", e, colors, "On" + name + (name == "AimHighlight" ? "Click" : "ColorClick"));
            // The swatch's Image goes into the matching field, e.g. "colorBar" for "Bar".
            Kit.Set(colors, "color" + name, swatch.GetComponent<Image>());
        }
        Kit.Set(colors, "isDarkToggle", Tog("IsDarkToggle", e, colors, "OnIsDarkToggle"));

        var pickerObject = Ui("ColorPicker", c);
        var picker = pickerObject.AddComponent<ColorPicker>();
        var p = pickerObject.transform;
        foreach (var channel in new[] { "red", "green", "blue" })
        {
            // The name is the channel with a capital first letter, e.g. "red" becomes "RedSlider";
            // each slider runs from 0 to 1.
            var slider = Ui(char.ToUpper(channel[0]) + channel.Substring(1) + "Slider", p).AddComponent<Slider>();
            slider.minValue = 0;
            slider.maxValue = 1;
            Kit.Set(picker, channel, slider);
        }
        Kit.Set(picker, "preview", Img("ColorPreview", p));
        Btn("ApplyColorButton", p, picker, "OnApplyButtonClick", "APPLY");
        // The picker starts switched off, after its sliders, preview and apply button are set.
        pickerObject.SetActive(false);
        Kit.Set(colors, "colorPicker", picker);
        // Closing the editor (its OnDisable) hands the edited palette to the player's data.
        Tog("PaletteEditorToggle", c, editor, "SetActive").isOn = true;

        var browser = Kit.Go("BrowserOpener").AddComponent<BrowserOpener>();
        Btn("OpenBrowserButton", c, browser, "OnButtonClicked", "OPEN PAGE");
        Btn("ClearCacheButton", c, browser, "OnClearCacheClicked", "CLEAR CACHE");
        Kit.Go("InAppBrowserBridge", null, typeof(InAppBrowserBridge));
        Kit.Go("JSExecute", null, typeof(JSExecute));
        // The button is wired to NextsLevel on its own NextLevel handler, a name Kit.Wire must
        // find exactly.
        OwnButton<NextLevel>("NextLevelButton", c, "NextsLevel", "NEXT LEVEL");
        // Only the canvas tree is filled here, which covers the palette editor, picker, buttons
        // and NextLevel handler.
        Art.Fill(canvas);
    }

    #endregion
}
