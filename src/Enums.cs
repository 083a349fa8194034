/// <summary>
/// Phases of a level, as GameManager.CurrentState.
/// </summary>
public enum GameStates
{
    Gameplay,
    Pinata,
    PinataWait,
    GameOver,
    LevelCompleted
}

/// <summary>
/// The launcher's ball: growing in, ready for a touch, being aimed, fired.
/// </summary>
public enum BallState
{
    NotReady,
    Ready,
    Aiming,
    Thrown
}

/// <summary>
/// Every sound the game plays. SoundManager indexes its clip and mixer group lists by the value,
/// so both lists follow this order.
/// </summary>
public enum AudioTypes
{
    ButtonClick,
    BallPull,
    ImpactOnTarget,
    TargetHitFloor,
    GlassBreak,
    Explosion,
    Bullseye,
    PerfectPlay,
    Success,
    Fail,
    UseRevive,
    ClockTick,
    CountingBalls,
    CollectRuby,
    Buy,
    Locked,
    GunReady,
    WooshSmall,
    WooshOut,
    WooshInOut,
    PinataBackground,
    PinataInflate,
    PinataHit,
    PinataBoing,
    PinataExplode
}

/// <summary>
/// The game scene's screens. UIHandler.FadeOutSingle indexes its screen list by the value.
/// </summary>
public enum UIHandlerType
{
    InGame,
    Continue,
    GameOver,
    LevelCompleted,
    BonusCompleted,
    Loading
}

/// <summary>
/// What a market cell shows for its ball or pattern.
/// </summary>
public enum MarketState
{
    Selected,
    Unlocked,
    Buy,
    Watch,
    FollowRuby,
    PremiumPack,
    LockedSecret
}

/// <summary>
/// How a ball or pattern is unlocked; MarketManager sorts balls by it.
/// </summary>
public enum UnlockType
{
    Default,
    Ruby,
    Video,
    FollowRuby,
    PremiumPack,
    Secret
}

/// <summary>
/// Kinds of reward; RewardManager indexes its sprites by the value.
/// </summary>
public enum RewardType
{
    Heart,
    MoreRuby,
    Ruby,
    Surprise,
    Sticker
}

/// <summary>
/// How likely a reward is to be won, from least to most.
/// </summary>
public enum WinChanceGroup
{
    HardestToWin,
    HardToWin,
    EasyToWin,
    EasiestToWin
}

/// <summary>
/// Normal targets count toward completing a level; glass ones do not.
/// </summary>
public enum ObjectTargetType
{
    Normal,
    Glass
}

/// <summary>
/// Emojis of notification texts, in the order of NotificationSettings' emoji list.
/// </summary>
public enum Emojis
{
    flyingMoneyEmoji,
    thinkingFaceEmoji,
    coolGuyEmoji,
    confettiEmoji,
    timeEmoji
}
