using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;

/// <summary>
/// Manages color palettes in the game.
/// </summary>
public class LevelColorManager : MonoSingleton<LevelColorManager>
{
    /// <summary>
    /// The color details.
    /// </summary>
    public LevelColorDetails ColorDetails;

    /// <summary>
    /// The current color palette.
    /// </summary>
    private ColorPalette _currentPalette;

    /// <summary>
    /// The max try count.
    /// </summary>
    private int maxTrialCount = 10;

    /// <summary>
    /// Gets the current palette.
    /// </summary>
    /// <value>The current palette.</value>
    private ColorPalette currentPalette
    {
        // Lazily picks a palette on first access, so every getter below triggers PickColorPalette
        // if nothing has been chosen yet.
        get
        {
            if (_currentPalette == null)
            {
                PickColorPalette();
            }

            return _currentPalette;
        }
    }

    /// <summary>
    /// Persisted across sessions so a replayed level keeps its palette and a new level avoids
    /// repeating the previous one; -1 means none stored.
    /// </summary>
    private int LastPaletteIndex
    {
        get { return PlayerPrefs.GetInt("LastPaletteIndex", -1); }
        set { PlayerPrefs.SetInt("LastPaletteIndex", value); }
    }

    /// <summary>
    /// Picks the color palette.
    /// </summary>
    public void PickColorPalette()
    {
        // An override palette wins only when it is non-null; a null override falls through to the
        // normal random pick.
        if (UserDataManager.Instance.IsColorOverride)
        {
            _currentPalette = UserDataManager.Instance.ColorOverride;
            if (_currentPalette != null)
            {
                return;
            }
        }

        int pickedColorIndex = 0;
        if (!LevelManager.Instance.IsBossLevel)
        {
            // Replaying the same level reuses the stored index, clamped in case the palette list
            // has shrunk since it was saved.
            if (UserDataManager.Instance.CurrentLevel ==
                UserDataManager.Instance.LastPlayedLevel && LastPaletteIndex !=
                -1)
            {
                pickedColorIndex =
                    Mathf.Clamp(LastPaletteIndex, 0,
                        ColorDetails.ColorPalette.List.Count - 1);
            }
            else
            {
                // Up to maxTrialCount rerolls to avoid the previous palette; with a single
                // palette, or bad luck, the repeat is kept.
                pickedColorIndex =
                    Random.Range(0, ColorDetails.ColorPalette.List.Count);
                for (int i = 0; i < maxTrialCount; i++)
                {
                    if (pickedColorIndex != LastPaletteIndex)
                    {
                        break;
                    }

                    pickedColorIndex =
                        Random.Range(0,
                            ColorDetails.ColorPalette.List.Count);
                }
            }
        }
        else
        {
            // Boss levels only pick palettes whose darkness matches the boss scene's IsDark flag.
            pickedColorIndex = ColorDetails.ColorPalette.List.GetRandomIndex(o =>
                o.isDark == LevelManager.Instance.CurrentLevel.IsDark);
            // The outer check is redundant with the loop's own break, but harmless; rerolls stay
            // within the matching subset.
            if (pickedColorIndex == LastPaletteIndex)
            {
                for (int i = 0; i < maxTrialCount; i++)
                {
                    if (pickedColorIndex != LastPaletteIndex)
                    {
                        break;
                    }

                    pickedColorIndex = ColorDetails.ColorPalette.List.GetRandomIndex(o =>
                        o.isDark == LevelManager.Instance.CurrentLevel.IsDark);
                }
            }
        }

        // Stored before use so the next level can avoid this index.
        LastPaletteIndex = pickedColorIndex;

        _currentPalette = ColorDetails.ColorPalette.List.ElementAt(
            pickedColorIndex);
    }

    /// <summary>
    /// Get the bar color.
    /// </summary>
    /// <returns>The bar color.</returns>
    public Color GetBarColor()
    {
        return currentPalette.BarColor;
    }

    /// <summary>
    /// Get the background color.
    /// </summary>
    /// <returns>The background color.</returns>
    public Color GetBackgroundColor()
    {
        return currentPalette.BackgroundColor;
    }

    /// <summary>
    /// Get the boss star color.
    /// </summary>
    /// <returns>The boss star color.</returns>
    public Color GetBossStarColor()
    {
        return currentPalette.BossStarColor;
    }

    /// <summary>
    /// Get a target color.
    /// </summary>
    /// <returns>The new target color.</returns>
    public Color GetNewTargetColor()
    {
        return currentPalette.TargetColor.GetRandom();
    }

    /// <summary>
    /// Get the UI color.
    /// </summary>
    /// <returns>The UI color.</returns>
    public Color GetUIColor()
    {
        return currentPalette.UIColor;
    }

    /// <summary>
    /// Gets the level bar current color.
    /// </summary>
    /// <returns>The level bar current color.</returns>
    public Color GetLevelBarCurrentColor()
    {
        return currentPalette.UIColorss.LevelBarCurrent;
    }

    /// <summary>
    /// Gets the level bar next color.
    /// </summary>
    /// <returns>The level bar next color.</returns>
    public Color GetLevelBarNextColor()
    {
        return currentPalette.UIColorss.LevelBarNext;
    }

    /// <summary>
    /// Gets the level bar bG color.
    /// </summary>
    /// <returns>The level bar bG color.</returns>
    public Color GetLevelBarBGColor()
    {
        return currentPalette.UIColorss.LevelBarBG;
    }

    /// <summary>
    /// Gets the level dots passed color.
    /// </summary>
    /// <returns>The level dots passed color.</returns>
    public Color GetLevelDotsPassedColor()
    {
        return currentPalette.UIColorss.LevelDotsPassed;
    }

    /// <summary>
    /// Gets the level dots current color.
    /// </summary>
    /// <returns>The level dots current color.</returns>
    public Color GetLevelDotsCurrentColor()
    {
        return currentPalette.UIColorss.LevelDotsCurrent;
    }

    /// <summary>
    /// Gets the level dots next color.
    /// </summary>
    /// <returns>The level dots next color.</returns>
    public Color GetLevelDotsNextColor()
    {
        return currentPalette.UIColorss.LevelDotsNext;
    }

    /// <summary>
    /// Gets the boss level progress bar color.
    /// </summary>
    /// <returns>The boss level progress bar color.</returns>
    public Color GetBossLevelProgressBarColor()
    {
        return currentPalette.UIColorss.BossLevelProgressBar;
    }

    /// <summary>
    /// Gets the boss level popup B g color.
    /// </summary>
    /// <returns>The boss level popup B g color.</returns>
    public Color GetBossLevelPopupBGColor()
    {
        return currentPalette.UIColorss.BossLevelPopupBG;
    }

    /// <summary>
    /// Gets the boss level popup text color.
    /// </summary>
    /// <returns>The boss level popup text color.</returns>
    public Color GetBossLevelPopupTextColor()
    {
        return currentPalette.UIColorss.BossLevelPopupText;
    }
    /// <summary>
    /// Gets the aim blob color.
    /// </summary>
    /// <returns>The aim blob color.</returns>
    public Color GetAimBlobColor()
    {
        return currentPalette.UIColorss.AimBlob;
    }
    /// <summary>
    /// Gets the aim dot color.
    /// </summary>
    /// <returns>The aim dot color.</returns>
    public Color GetAimDotColor()
    {
        return currentPalette.UIColorss.AimDots;
    }
    /// <summary>
    /// Gets the aim dot lighted color.
    /// </summary>
    /// <returns>The aim dot lighted color.</returns>
    public Color GetAimDotLightedColor()
    {
        return currentPalette.UIColorss.AimLighted;
    }

    /// <summary>
    /// Get the tile sprite.
    /// </summary>
    /// <returns>The tile sprite.</returns>
    public Sprite GetTileSprite()
    {
        // One tile sprite per segment, cycling through the list. Example with LevelsPerBoss 5 and
        // 3 sprites: level 12 gives 12 / 5 = 2, then 2 % 3 = 2.
        return ColorDetails.TileSprites.List.ElementAt(
        UserDataManager.Instance.CurrentLevel /
        SettingsManager.Settings.LevelsPerBoss %
        ColorDetails.TileSprites.List
            .Count);
    }
}
