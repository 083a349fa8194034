// The host's scene files: the bootstrap scene (managers, pooled and popup prefabs) and the main menu,
// built as the editor's saved scenes would be, with serialized fields set and buttons wired.
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Framework.GDPR;
using GarnoNo.Popup;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The scene that the player opens first.</summary>
    public const string Bootstrap = "Bootstrap";

    /// <summary>
    /// Ball asset names, in the order they are given to GameAssets.All in two places: as
    /// MarketManager's AllBalls list and in PooledPrefabs, where each ball gets one pooled prefab
    /// named by its BallDetails.Key. Adding a name here adds the ball to both lists.
    /// </summary>
    static readonly string[] Balls = { "BallDefault", "BallRuby", "BallVideo", "BallFollow", "BallPremium", "BallSticker" };

    /// <summary>Registers every scene builder under the name the code loads it by.</summary>
    public static void RegisterAll()
    {
        // The Bootstrap and "MenuScene" names must match the strings that load them: Start loads
        // Bootstrap by name, and the LoadingManager built in BuildBootstrap is given "MenuScene"
        // as its InitialScene.
        Host.RegisterScene(Bootstrap, BuildBootstrap);
        Host.RegisterScene("MenuScene", BuildMenu);
        RegisterGame();
    }

    /// <summary>
    /// The program's start: a fresh engine (with the saved PlayerPrefs of prefsFile, when given), the
    /// bootstrap scene, and time for the menu to show.
    /// </summary>
    public static void Start(string prefsFile = null)
    {
        // The order matters: the engine is reset first, then the saved prefs are loaded, then the
        // scenes are registered. This way the prefs and the registrations both apply to the fresh
        // engine.
        Host.Reset();
        if (prefsFile != null)
        {
            Host.LoadPrefs(prefsFile);
        }
        // Registration has to come before LoadScene, because the scene is looked up by the
        // Bootstrap name.
        RegisterAll();
        SceneManager.LoadScene(Bootstrap, LoadSceneMode.Single);
        // One second of engine time lets the bootstrap managers run and the menu scene show before
        // Start returns.
        Host.Wait(1f);
    }

    #region Helpers

    /// <summary>The scene's DOTweenAnimation on go: a looping pulse of its scale, playing at once or when told.</summary>
    static DOTweenAnimation Pulse(GameObject go, bool autoPlay) => Kit.Add<DOTweenAnimation>(go,
        "animationType", DG.Tweening.Core.DOTweenAnimationType.Scale, "optionalBool0", true, "endValueFloat", 1.1f,
        "duration", 0.5f, "loops", -1, "loopType", LoopType.Yoyo, "autoPlay", autoPlay);

    /// <summary>A UI object (with a RectTransform) and its components.</summary>
    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // The check keeps a second RectTransform from being added when Kit.Go already returned an
        // object that has one.
        var go = Kit.Go(name, parent);
        if (go.GetComponent<RectTransform>() == null)
        {
            go.AddComponent<RectTransform>();
        }
        // Requested components are added after the RectTransform and in the order given. Canvas,
        // Image and CanvasGroup therefore always sit on a UI transform.
        foreach (var type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// A child UI object carrying a TextMeshProUGUI with the given text. Callers often pass the
    /// result straight into a serialized field.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        var label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The object's own name is also the key for its sprite through Art.Named, so renaming an image
    /// also changes which sprite it gets. With active false the image is built hidden, as DoneIcon
    /// is.
    /// </summary>
    static Image Img(string name, Transform parent, bool active = true)
    {
        var image = Ui(name, parent).AddComponent<Image>();
        image.sprite = Art.Named(name);
        image.gameObject.SetActive(active);
        return image;
    }

    /// <summary>A button wired to target's method, with an optional label.</summary>
    static Button Btn(string name, Transform parent, object target, string method, string label = null)
    {
        // Image is added before Button, so the button has a graphic on its own object.
        var button = Ui(name, parent, typeof(Image)).AddComponent<Button>();
        // A null target leaves the button with no listener.
        if (target != null)
        {
            Kit.Wire(button, target, method);
        }
        if (label != null)
        {
            // The label is a child named after the button plus "Text", e.g. "ShopButtonText".
            Text(name + "Text", button.transform, label);
        }
        return button;
    }

    /// <summary>
    /// Unlike Btn, target here must not be null. The method has to be an instance method of target
    /// that takes a bool and returns void. Otherwise Delegate.CreateDelegate throws while the scene
    /// is being built.
    /// </summary>
    static Toggle Tog(string name, Transform parent, object target, string method)
    {
        var toggle = Ui(name, parent, typeof(Image)).AddComponent<Toggle>();
        toggle.onValueChanged.AddListener((UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), target, method));
        return toggle;
    }

    /// <summary>A popup prefab: root with a CanvasGroup and the popup script T.</summary>
    static T Popup<T>(List<PopupBase> popups) where T : PopupBase
    {
        // The prefab root is named after the popup type, e.g. "PopupMarket". The shared list is
        // appended to, so the popups keep the order in which they are built.
        var root = Host.NewPrefab(typeof(T).Name);
        root.AddComponent<RectTransform>();
        root.AddComponent<CanvasGroup>();
        var popup = root.AddComponent<T>();
        // The same list flows from ConsentPopup through MenuPopups into PopupManager, so the
        // consent dialog ends up in PopupManager's list as well.
        popups.Add(popup);
        return popup;
    }

    /// <summary>A particle system on go that does not loop: it stops by itself after duration seconds.</summary>
    static ParticleSystem OneShot(GameObject go, float duration) => Kit.Add<ParticleSystem>(go, "looping", false, "duration", duration);

    /// <summary>
    /// The extra components go on before T, so they already exist on the object when T is added.
    /// SoundObject's AudioSource is an example.
    /// </summary>
    static T Pooled<T>(string name, params Type[] components) where T : Component
    {
        var root = Host.NewPrefab(name);
        foreach (var type in components)
        {
            root.AddComponent(type);
        }
        return root.AddComponent<T>();
    }

    #endregion

    #region Bootstrap

    /// <summary>
    /// Builds every manager as a root object. Two helpers are called partway through: PooledPrefabs
    /// fills the ObjectPooler, and ConsentPopup then MenuPopups fill the popup list.
    /// </summary>
    static void BuildBootstrap()
    {
        // The loading manager starts on "MenuScene", the name RegisterAll gives BuildMenu, and has
        // no permanent scenes.
        Kit.Add<LoadingManager>(Kit.Go("LoadingManager"), "InitialScene", "MenuScene", "PermanentScenes", new List<string>());
        // One settings asset serves both the iOS and the Android fields.
        var settings = GameAssets.Get<ElteFenSettings>("ElteFenSettings");
        // The consent popup is created first and added to this list. MenuPopups then appends to
        // the same list, so PopupManager receives the consent popup too.
        var popups = new List<PopupBase>();
        Kit.Add<ElteFen>(Kit.Go("ElteFen"), "gdprPopupTemplate", ConsentPopup(popups), "iosSettings", settings, "androidSettings", settings);
        Kit.Add<SettingsManager>(Kit.Go("SettingsManager"), "settings", GameAssets.Get<GameSettings>("GameSettings"),
            "notificationSettings", GameAssets.Get<NotificationSettings>("NotificationSettings"));
        Kit.Add<UserDataManager>(Kit.Go("UserDataManager"));
        // There is one sound slot per AudioTypes value. With five values, for example, both lists
        // hold five entries. Every clip is the same Art.AudioClip and every group is the same
        // Art.AudioMixerGroup.
        var sounds = Enum.GetValues(typeof(AudioTypes)).Length;
        Kit.Add<SoundManager>(Kit.Go("SoundManager"),
            "clips", new ReorderableList_AudioClip { List = Enumerable.Repeat(Art.AudioClip, sounds).ToList() },
            "groups", new ReorderableList_AudioMixerGroup { List = Enumerable.Repeat(Art.AudioMixerGroup, sounds).ToList() });
        var pooler = Kit.Go("ObjectPooler");
        Kit.Add<ObjectPooler>(pooler, "prefabs", PooledPrefabs());
        // PopupManager lives on its own root canvas, separate from the menu scene's canvas.
        var popupManager = Ui("PopupManager", null, typeof(Canvas));
        Kit.Add<PopupManager>(popupManager, "popups", MenuPopups(popups));
        Kit.Add<PurchaseManager>(Kit.Go("PurchaseManager"));
        // The market uses the same Balls list as the pool, plus four regular patterns and one
        // secret pattern, each list in the order given.
        Kit.Add<MarketManager>(Kit.Go("MarketManager"),
            "AllBalls", new BallDetailsReorderable { List = GameAssets.All<BallDetails>(Balls) },
            "regularPatterns", new PatternDetailsReorderable { List = GameAssets.All<PatternDetails>("PatternDefault", "PatternRuby", "PatternVideo", "PatternFollow") },
            "secretPatterns", new PatternDetailsReorderable { List = GameAssets.All<PatternDetails>("PatternSecret") });
        // Each RewardType member name is prefixed with "Reward" to find its sprite: a member named
        // X uses sprite "RewardX". Enum.GetNames lists members in the order of their values, so
        // the sprite list follows that order.
        var rewardSprites = Enum.GetNames(typeof(RewardType)).Select(n => Art.Named("Reward" + n)).ToList();
        // Seven rewards in a fixed order. Only the first is loaded as UnlockableRewardDetails; the
        // present reward is kept in its own field, outside the list.
        Kit.Add<RewardManager>(Kit.Go("RewardManager"),
            "rewardSprites", new ReorderableList_RewardSprite { List = rewardSprites },
            "allRewards", new RewardDetails[]
            {
                GameAssets.Get<UnlockableRewardDetails>("RewardSticker"), GameAssets.Get<RewardDetails>("RewardRubyJackpot"),
                GameAssets.Get<RewardDetails>("RewardMoreRuby"), GameAssets.Get<RewardDetails>("RewardHearts"),
                GameAssets.Get<RewardDetails>("RewardRuby"), GameAssets.Get<RewardDetails>("RewardRubySmall"),
                GameAssets.Get<RewardDetails>("RewardHeart"),
            },
            "present", GameAssets.Get<RewardDetails>("RewardPresent"));
        Kit.Add<EventsHandler>(Kit.Go("EventsHandler"));
        Kit.Add<FreeSpinCountdownManager>(Kit.Go("FreeSpinCountdownManager"));
        Kit.Add<GameCenterManager>(Kit.Go("GameCenterManager"));
    }

    /// <summary>Every object that scripts take from the pool: one prefab each, balls keyed by BallDetails.Key.</summary>
    static List<PoolableObject> PooledPrefabs()
    {
        // The ball prefabs come first, then one prefab for each other pooled kind. Every entry is
        // the PoolableObject component added last to its root.
        var prefabs = new List<PoolableObject>();
        foreach (var ball in GameAssets.All<BallDetails>(Balls))
        {
            // Each ball prefab is named by its BallDetails.Key, so the key is the name under which
            // the ball's prefab is kept.
            var root = Host.NewPrefab(ball.Key);
            // Each ball carries the "Player" tag, a 2D rigidbody and a 0.25 radius circle
            // collider.
            root.tag = "Player";
            root.AddComponent<MeshFilter>().sharedMesh = ball.Mesh;
            root.AddComponent<MeshRenderer>().sharedMaterial = ball.Material;
            root.AddComponent<Rigidbody2D>();
            var collider = root.AddComponent<CircleCollider2D>();
            collider.radius = 0.25f;
            // Each ball gets its own new physics material with 0.5 bounciness instead of sharing
            // one.
            collider.sharedMaterial = new PhysicsMaterial2D { bounciness = 0.5f };
            root.AddComponent<AutoDestroyer>();
            root.AddComponent<LastVelocityDetector>();
            // PlayerHandler goes on last, after the physics and helper components it sits beside,
            // and it is the entry added to the list.
            prefabs.Add(root.AddComponent<PlayerHandler>());
        }
        prefabs.Add(Pooled<SoundObject>("SoundObject", typeof(AudioSource)));
        // Each of these three types gets a one-second particle system that does not loop. Every
        // type listed here must derive from PoolableObject, or the cast throws.
        foreach (var type in new[] { typeof(GlassShatterParticle), typeof(TargetShatterParticle), typeof(ExplosionParticleHandler) })
        {
            var root = Host.NewPrefab(type.Name);
            OneShot(root, 1f);
            prefabs.Add((PoolableObject)root.AddComponent(type));
        }
        // The score text is a world-space TextMeshPro on a child named "Text", not a UI label.
        var score = Host.NewPrefab("HitScoreText");
        var scoreText = Kit.Go("Text", score.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
        prefabs.Add(Kit.Add<HitScoreText>(score, "scoreText", scoreText));
        var ruby = Host.NewPrefab("HitRubyText");
        var rubyText = Kit.Go("Text", ruby.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
        // HitRubyText receives its label through a field also named "scoreText".
        prefabs.Add(Kit.Add<HitRubyText>(ruby, "scoreText", rubyText));
        // Unlike the two hit texts, the bonus is a UI object: it has a RectTransform and its "+1"
        // label is a TextMeshProUGUI.
        var bonus = Host.NewPrefab("ExtraBallBonus");
        bonus.AddComponent<RectTransform>();
        prefabs.Add(Kit.Add<ExtraBallBonus>(bonus, "scoreText", Text("Text", bonus.transform, "+1")));
        // The pinata ruby keeps its visuals on a child "Mesh": the child's renderer gets
        // Art.Material and becomes childMesh. Its collider is a trigger.
        var pinataRuby = Host.NewPrefab("PinataRuby");
        var rubyMesh = Kit.Go("Mesh", pinataRuby.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        rubyMesh.sharedMaterial = Art.Material;
        pinataRuby.AddComponent<Rigidbody2D>();
        pinataRuby.AddComponent<CircleCollider2D>().isTrigger = true;
        prefabs.Add(Kit.Add<PinataRuby>(pinataRuby, "childMesh", rubyMesh));
        // The brick mirrors the ruby, but its childMesh field gets the child's MeshFilter, which
        // carries Art.Mesh, and its collider is a box trigger.
        var brick = Host.NewPrefab("PinataBrick");
        var brickMesh = Kit.Go("Mesh", brick.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
        brickMesh.sharedMesh = Art.Mesh;
        brick.AddComponent<Rigidbody2D>();
        brick.AddComponent<BoxCollider2D>().isTrigger = true;
        prefabs.Add(Kit.Add<PinataBrick>(brick, "childMesh", brickMesh));
        // One shop cell prefab for balls and one for patterns close the list.
        prefabs.Add(MarketCell<BallMarketItem>());
        prefabs.Add(MarketCell<PatternMarketItem>());
        return prefabs;
    }

    /// <summary>A shop cell: one object per state, the state's button wired to the cell.</summary>
    static T MarketCell<T>() where T : MarketItem
    {
        // Every cell state has its own object: selected, unlocked, buy, cannot afford, watch and
        // follow. These objects are built here and handed to the cell's fields.
        var root = Host.NewPrefab(typeof(T).Name);
        root.AddComponent<RectTransform>();
        var cell = root.AddComponent<T>();
        var t = root.transform;
        // isBall picks the follow handler and the extra fields below. Any MarketItem that is not a
        // BallMarketItem is built as a pattern cell.
        var isBall = cell is BallMarketItem;
        // The icon is built before the buttons, so it is the first child.
        var icon = Img("Icon", t);
        var buy = Btn("BuyButton", t, cell, "OnBuyClick");
        // The price group sits inside the buy button, and its amount text sits inside the price
        // group.
        var price = Ui("Price", buy.transform, typeof(CanvasGroup));
        var watch = Btn("WatchButton", t, cell, "OnWatchClick");
        // A ball cell's FOLLOW button calls OnMelreLiaClick, while a pattern cell's calls
        // OnFollowRubyClick. The image controller goes on the icon's object.
        Kit.Add<T>(root,
            "selectedObj", Text("Selected", t, "SELECTED").gameObject,
            "unlockedObj", Btn("SelectButton", t, cell, "OnUnlockedClick", "SELECT").gameObject,
            "buyObj", buy.gameObject, "buyButton", buy,
            "cannotAffordObj", Text("CannotAfford", t, "LOCKED").gameObject,
            "watchObj", watch.gameObject,
            "followRubyObj", Btn("FollowButton", t, cell, isBall ? "OnMelreLiaClick" : "OnFollowRubyClick", "FOLLOW").gameObject,
            "rubyGroup", price.GetComponent<CanvasGroup>(),
            "rubyAmountText", Text("PriceText", price.transform, "0"),
            "videoAmountText", Text("VideoText", watch.transform, "x0"),
            "imageHandler", icon.gameObject.AddComponent<MarketBallItemImageController>());
        // Only ball cells get a PREMIUM button, and the shared icon is stored as ballIcon.
        if (isBall)
        {
            Kit.Set(cell, "premiumPackObj", Btn("PremiumButton", t, cell, "OnPremiumClick", "PREMIUM").gameObject);
            Kit.Set(cell, "ballIcon", icon);
        }
        else
        {
            // SelectedIcon has an Image but no looked-up sprite, because it is built with Ui, not
            // Img. The shared icon becomes patternIcon, and SecretIcon gets its own sprite.
            Kit.Set(cell, "selectedIcon", Ui("SelectedIcon", t, typeof(Image)));
            Kit.Set(cell, "patternIcon", icon);
            Kit.Set(cell, "secretIcon", Img("SecretIcon", t));
        }
        return cell;
    }

    /// <summary>The GDPR consent dialog: intro, detail, settings and warning pages.</summary>
    static CustomConsentDialogPopup ConsentPopup(List<PopupBase> popups)
    {
        // Background and header come first, so they are the lowest children and each page is drawn
        // above them.
        var popup = Popup<CustomConsentDialogPopup>(popups);
        var t = popup.transform;
        var background = Img("Background", t);
        var header = Img("Header", t);
        // Each page starts invisible at alpha 0 and neither takes input nor blocks raycasts. None
        // of the four shows until its CanvasGroup is changed.
        CustomConsentDialogPageHandler Page(string name, string text)
        {
            var page = Ui(name, t, typeof(CanvasGroup));
            var group = page.GetComponent<CanvasGroup>();
            group.alpha = 0;
            group.interactable = group.blocksRaycasts = false;
            Text(name + "Text", page.transform, text);
            return page.AddComponent<CustomConsentDialogPageHandler>();
        }
        // The page texts keep {0} and {1} format placeholders exactly as written.
        var intro = Page("IntroPage", "Welcome to {0}! We and our partners use your data to show ads and improve the game.");
        // Each page's buttons are wired to the popup by method name. A renamed handler must be
        // renamed here too.
        Btn("IntroOKButton", intro.transform, popup, "IntroOKButtonPressed", "OK");
        Btn("IntroNextButton", intro.transform, popup, "IntroNextButtonPressed", "Next");
        var detail = Page("DetailPage", "<color=#{1}>How {0} uses your data</color>: ads are personalised and play is measured.");
        Btn("DetailOKButton", detail.transform, popup, "DetailOKButtonPressed", "OK");
        Btn("DetailNextButton", detail.transform, popup, "DetailNextButtonPressed", "Next");
        var settings = Page("SettingsPage", "Choose what {0} may use.");
        // Both checkboxes bind through Tog, so AdsCheckboxChange and AnalyticsCheckboxChange must
        // each take a bool.
        var ads = Tog("AdsToggle", settings.transform, popup, "AdsCheckboxChange");
        var analytics = Tog("AnalyticsToggle", settings.transform, popup, "AnalyticsCheckboxChange");
        // The privacy text has a TMP link tagged "garnono", and the link handler sits on the same
        // object as the text.
        Text("PrivacyLink", settings.transform, "Read our <link=\"garnono\">privacy policy</link>.").gameObject.AddComponent<CustomConsentDialogLinkHandler>();
        Btn("SettingsAcceptButton", settings.transform, popup, "SettingsAcceptButtonPressed", "Accept");
        Btn("SettingsBackButton", settings.transform, popup, "SettingsBackButtonPressed", "Back");
        var warning = Page("WarningPage", "Without your consent {0} shows ads that are less relevant to you.");
        Btn("WarningFixButton", warning.transform, popup, "WarningFixButtonPressed", "Fix");
        Btn("WarningIUnderstandButton", warning.transform, popup, "WarningIUnderstandButtonPressed", "I understand");
        // Only the header is listed as a customizable image. The background has its own field, and
        // the four pages and two toggles are handed over by name.
        return Kit.Add<CustomConsentDialogPopup>(popup.gameObject, "customizableImages", new List<Image> { header },
            "backgroundImage", background, "adsToggle", ads, "analyticsToggle", analytics,
            "introPage", intro, "detailPage", detail, "settingsPage", settings, "warningPage", warning);
    }

    /// <summary>The popups of the menu and the game, each with its buttons wired.</summary>
    static List<PopupBase> MenuPopups(List<PopupBase> popups)
    {
        // The loading popup holds only its text, and the input disabler popup has no children at
        // all.
        Text("LoadingText", Popup<PopupLoading>(popups).transform, "Loading...");
        Popup<PopupInputDisabler>(popups);

        // The market has one root per tab, each with a content child.
        var market = Popup<PopupMarket>(popups);
        var m = market.transform;
        var balls = Ui("BallsMarket", m);
        var patterns = Ui("PatternsMarket", m);
        Kit.Set(market, "ballsMarketContent", Ui("BallsContent", balls.transform).transform);
        Kit.Set(market, "patternMarketContent", Ui("PatternsContent", patterns.transform).transform);
        Kit.Set(market, "ballsMarketRoot", balls);
        Kit.Set(market, "patternMarketRoot", patterns);
        // Each tab has a selected and an unselected button, both wired to the same handler. Right
        // after these four, the unselected balls tab and the selected patterns tab are hidden, so
        // the market opens on balls.
        Kit.Set(market, "ballSelectedButton", Btn("BallsTabSelected", m, market, "OnBallButtonPress", "BALLS").gameObject);
        Kit.Set(market, "ballUnselectedButton", Btn("BallsTab", m, market, "OnBallButtonPress", "BALLS").gameObject);
        Kit.Set(market, "patternSelectedButton", Btn("PatternsTabSelected", m, market, "OnPatternButtonPress", "PATTERNS").gameObject);
        Kit.Set(market, "patternUnselectedButton", Btn("PatternsTab", m, market, "OnPatternButtonPress", "PATTERNS").gameObject);
        ((GameObject)Kit.Get(market, "ballUnselectedButton")).SetActive(false);
        ((GameObject)Kit.Get(market, "patternSelectedButton")).SetActive(false);
        Btn("CloseButton", m, market, "OnCloseButtonPress", "X");

        // Both confirmation popups are built identically: an icon, a price text, and buy and close
        // buttons wired to the same handler names.
        foreach (var confirmation in new PopupConfirmation[] { Popup<PopupBallConfirmation>(popups), Popup<PopupPatternConfirmation>(popups) })
        {
            var c = confirmation.transform;
            Kit.Set(confirmation, "icon", Img("Icon", c));
            Kit.Set(confirmation, "rubyAmountText", Text("PriceText", c, "0"));
            Btn("ConfirmButton", c, confirmation, "OnConfirmButtonClick", "BUY");
            Btn("CloseButton", c, confirmation, "OnCloseButtonClick", "X");
        }

        // The premium button has no label of its own; its texts are children, and it pulses from
        // the start. The three price texts start empty.
        var iap = Popup<PopupIapMarket>(popups);
        var i = iap.transform;
        var noAds = Btn("NoAdsButton", i, iap, "OnNoAdsButtonClick", "NO ADS");
        var hearts = Btn("Hearts10Button", i, iap, "OnHeartsButtonClick", "10 HEARTS");
        var premium = Btn("PremiumBuyButton", i, iap, "OnPremiumBuyButtonClick");
        Kit.Add<PopupIapMarket>(iap.gameObject, "noAdsButton", noAds, "premiumPackButton", premium,
            "noAdsPriceText", Text("NoAdsPriceText", noAds.transform, ""),
            "hearts10PriceText", Text("Hearts10PriceText", hearts.transform, ""),
            "premiumBuyNowText", Text("PremiumBuyNowText", premium.transform, "BUY NOW"),
            "premiumPriceText", Text("PremiumPriceText", premium.transform, ""),
            "premiumBeforePriceText", Text("PremiumBeforePriceText", premium.transform, ""),
            "buyButtonAnimation", Pulse(premium.gameObject, true));
        // The ruby button carries a RewardedVideoDisabler, and it is the only IAP button that has
        // one.
        Btn("RubyButton", i, iap, "OnRubyButtonClick", "GET 75 RUBIES").gameObject.AddComponent<RewardedVideoDisabler>();
        Btn("CloseButton", i, iap, "OnCloseButtonPress", "X");

        var claim = Popup<PopupClaim>(popups);
        Kit.Add<PopupClaim>(claim.gameObject, "rewardImage", Img("RewardIcon", claim.transform), "amountText", Text("AmountText", claim.transform, "0"));
        Btn("ClaimButton", claim.transform, claim, "OnConfirmButtonClick", "CLAIM");

        // The wheel's disc holds eight slices. Slice k turns k*360/8 degrees, so slice 3 sits at
        // 135.
        var spin = Popup<PopupDailySpin>(popups);
        var s = spin.transform;
        var wheel = Ui("Wheel", s);
        var disc = Ui("WheelDisc", wheel.transform);
        var icons = new Image[8];
        var amounts = new TextMeshProUGUI[8];
        for (var k = 0; k < icons.Length; k++)
        {
            var slice = Ui("Slice" + k, disc.transform);
            slice.transform.localEulerAngles = new Vector3(0, 0, k * 360f / icons.Length);
            icons[k] = Img("SliceIcon" + k, slice.transform);
            amounts[k] = Text("SliceAmount" + k, slice.transform, "");
        }
        // FortuneWheel sits on the wheel object, but its "wheel" field is the disc's transform. It
        // gets the eight icons and amounts in slice order.
        var fortune = Kit.Add<FortuneWheel>(wheel, "wheel", disc.transform, "sliceIcons", icons, "sliceAmounts", amounts);
        Kit.Add<PopupDailySpin>(spin.gameObject, "fortuneWheel", fortune,
            "timeRemaining", Text("TimeRemaining", s, "00 : 00 : 00"),
            "spinButton", Btn("SpinButton", s, spin, "OnFreeSpinButtonTap", "SPIN"),
            "spinNowButton", Btn("SpinNowButton", s, spin, "OnSpinNowButtonTap", "SPIN NOW"),
            "closeButton", Btn("CloseButton", s, spin, "OnCloseButtonTap", "X").gameObject);

        // Both the No thanks and CLAIM buttons call OnNoThanksButtonTap. CLAIM, the claimed text
        // and the done icon start hidden. The watch pulse does not play until told.
        var secret = Popup<PopupSecretSkin>(popups);
        var r = secret.transform;
        var watch = Btn("WatchButton", r, secret, "OnRewardedWatchTap", "WATCH");
        var noThanks = Btn("NoThanksButton", r, secret, "OnNoThanksButtonTap");
        var claimSkin = Btn("ClaimButton", r, secret, "OnNoThanksButtonTap", "CLAIM");
        Kit.Add<PopupSecretSkin>(secret.gameObject, "skinToUnlock", Img("SkinIcon", r), "doneIcon", Img("DoneIcon", r, false),
            "watchButton", watch, "noThanksButton", noThanks, "claimButton", claimSkin,
            "unlockedText", Text("UnlockText", r, "UNLOCK THE SECRET PATTERN"),
            "claimedText", Text("ClaimedText", r, "UNLOCKED!"),
            "noThanksText", Text("NoThanksText", noThanks.transform, "No thanks"),
            "watchButtonAnimation", Pulse(watch.gameObject, false));
        claimSkin.gameObject.SetActive(false);
        ((TextMeshProUGUI)Kit.Get(secret, "claimedText")).gameObject.SetActive(false);
        // Art.Fill runs once, after every popup is built, and over the whole list. The consent
        // dialog from ConsentPopup is therefore filled here as well.
        foreach (var popup in popups)
        {
            Art.Fill(popup.gameObject);
        }
        return popups;
    }

    #endregion

    #region Menu

    static void BuildMenu()
    {
        // The UIHandler and MainMenuHandler objects are roots outside the canvas. The menu itself
        // sits under MenuContent.
        var canvas = Ui("MenuCanvas", null, typeof(Canvas));
        var c = canvas.transform;
        var uiHandler = Kit.Go("UIHandler").AddComponent<UIHandler>();
        Kit.Go("MainMenuHandler", null, typeof(MainMenuHandler));

        // The content area carries a banner size handler with a 70 size difference.
        var content = Ui("MenuContent", c, typeof(UIConsentBannerSizeHandler));
        Kit.Add<UIConsentBannerSizeHandler>(content, "sizeDifference", 70f);
        var menu = Ui("MainMenu", content.transform, typeof(CanvasGroup)).AddComponent<MainMenuUIHandler>();
        var t = menu.transform;
        // The play button has no label of its own; its level text is the child passed as
        // playLevelText.
        var play = Btn("PlayButton", t, menu, "OnPlayButtonClick");
        // The leaderboard and STATS buttons both call OnStatsButtonClick.
        var leaderboard = Btn("LeaderboardButton", t, menu, "OnStatsButtonClick");
        Kit.Add<MainMenuUIHandler>(menu.gameObject, "uiHandler", uiHandler, "playLevelText", Text("LevelText", play.transform, "LVL. 1"),
            "leaderboardButton", leaderboard.gameObject);
        Btn("StatsButton", t, menu, "OnStatsButtonClick", "STATS");
        var shop = Btn("ShopButton", t, menu, "OnShopButtonClick", "SHOP");
        // The NEW badge lives inside the shop button. The spin-ready "!" badge, below, lives
        // inside the wheel button.
        var newIcon = Img("NewIcon", shop.transform);
        newIcon.gameObject.AddComponent<MarketNewIconHandler>();
        Text("NewIconText", newIcon.transform, "NEW");
        Btn("IapMarketButton", t, menu, "OnIapMarketButtonClick", "STORE");
        var spin = Btn("WheelButton", t, menu, "OnSpinReadyButtonClick", "SPIN");
        var ready = Img("SpinReady", spin.transform);
        Kit.Add<SpinReadyNotifHandler>(ready.gameObject, "img", ready);
        Text("SpinReadyText", ready.transform, "!");
        Btn("RemoveAdsButton", t, menu, "OnNoAdsButtonClick", "NO ADS").gameObject.AddComponent<RemoveAdsButton>();
        Btn("VipButton", t, menu, "OnVipButtonClicked", "VIP");

        // The top bar carries the banner move handler. It holds currency, hearts and best score,
        // each label passed to its handler's field.
        var top = Ui("TopBar", t, typeof(UIConsentBannerMoveHandler));
        var currency = Ui("CurrencyPanel", top.transform);
        Kit.Add<CurrencyPanelHandler>(currency, "currencyText", Text("CurrencyText", currency.transform, "0"));
        var hearts = Ui("HeartsPanel", top.transform);
        Kit.Add<HeartsDisplayHandler>(hearts, "heartsCount", Text("HeartsText", hearts.transform, "x0"));
        var best = Ui("HighScoreGroup", top.transform);
        Text("HighScoreLabel", best.transform, "BEST");
        Kit.Add<HighScoreGroupUIHandler>(best, "highScoreText", Text("HighScoreText", best.transform, "0"));
        // The settings group has to be built before the loop below, so its five buttons also get
        // an InputDisabler.
        SettingsGroup(t);
        // includeInactive is true, so every Button under the menu gets an InputDisabler, hidden or
        // not. The consent banner and loading screen are outside the menu and get none.
        foreach (var button in menu.GetComponentsInChildren<Button>(true))
        {
            button.gameObject.AddComponent<InputDisabler>();
        }

        // The banner is a direct child of the canvas, outside the menu. Its tap is wired to the
        // handler on the same object.
        var banner = Ui("ConsentBanner", c, typeof(CanvasGroup), typeof(ConsentBannerHandler));
        Kit.Wire(banner.AddComponent<Button>(), banner.GetComponent<ConsentBannerHandler>(), "OnBannerTap");
        Text("ConsentBannerText", banner.transform, "We care about your privacy. Tap to choose.");

        // Loading is the only MenuFadeHandler in UIHandler's uis list, marked with
        // UIHandlerType.Loading.
        var loading = Ui("Loading", c, typeof(CanvasGroup));
        Kit.Add<MenuFadeHandler>(loading, "Type", UIHandlerType.Loading);
        loading.AddComponent<LoadingUIHandler>();
        Text("LoadingText", loading.transform, "LOADING...");
        Kit.Set(uiHandler, "uis", new List<MenuFadeHandler> { loading.GetComponent<MenuFadeHandler>() });
        // Art.Fill runs last, over the whole canvas. The UIHandler and MainMenuHandler roots are
        // not under it.
        Art.Fill(canvas);
    }

    static void SettingsGroup(Transform parent)
    {
        var group = Ui("SettingsGroup", parent).AddComponent<SettingsGroupUIHandler>();
        var t = group.transform;
        var buttons = new Dictionary<string, Button>();
        foreach (var name in new[] { "Settings", "Haptic", "Sound", "RestorePurchases", "Consent" })
        {
            // Each handler name is built from the button name: "Sound" wires OnSoundButtonClick. A
            // name repeated in the array would overwrite its dictionary entry.
            var button = buttons[name] = Btn(name + "Button", t, group, "On" + name + "ButtonClick");
            if (name != "Settings")
            {
                // Every button except Settings starts at zero scale, so only the Settings button
                // shows at first.
                button.transform.localScale = Vector3.zero;
            }
        }
        // The background width limits are 150 and 700. The haptic and sound on/off sprites are
        // looked up by name.
        Kit.Add<SettingsGroupUIHandler>(group.gameObject, "settingsButton", buttons["Settings"], "hapticButton", buttons["Haptic"],
            "soundButton", buttons["Sound"], "restorePurchasesButton", buttons["RestorePurchases"], "consentButton", buttons["Consent"],
            "hapticOn", Art.Named("HapticOn"), "hapticOff", Art.Named("HapticOff"), "soundOn", Art.Named("SoundOn"),
            "soundOff", Art.Named("SoundOff"), "minBGWidth", 150f, "maxBGWidth", 700f);
    }

    #endregion
}
