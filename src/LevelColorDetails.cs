/*
 * Defines the colour palettes that theme a level and the asset that stores them. A ColorPalette
 * holds scene colours, a list of target colours and a nested UIColor set for interface parts. Both
 * classes offer Copy, so a palette can be edited without touching the stored data.
 * LevelColorDetails keeps the palettes and the tile sprites in reorderable lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarnoNo;

[Serializable]
public class ColorPalette
{
    public Color BackgroundColor;
    public Color BossStarColor;
    public Color BarColor;
    public Color UIColor;
    public List<Color> TargetColor;
    public UIColor UIColorss;
    public bool isDark;

    public ColorPalette Copy()
    {
        ColorPalette colorPalette = new ColorPalette();
        colorPalette.BackgroundColor = BackgroundColor;
        colorPalette.BossStarColor = BossStarColor;
        colorPalette.BarColor = BarColor;
        colorPalette.UIColor = UIColor;
        // A new list is made so the copy's target colours can change apart from the original's.
        // Color is a struct, so the fields above are copied by value. TargetColor and UIColorss
        // must not be null here.
        colorPalette.TargetColor = new List<Color>();
        colorPalette.TargetColor.AddRange(TargetColor);
        colorPalette.UIColorss = UIColorss.Copy();
        colorPalette.isDark = isDark;

        return colorPalette;
    }
}

[Serializable]
public class UIColor
{
    public Color LevelBarCurrent;
    public Color LevelBarNext;
    public Color LevelBarBG;

    public Color LevelDotsPassed;
    public Color LevelDotsCurrent;
    public Color LevelDotsNext;

    public Color BossLevelProgressBar;


    public Color BossLevelPopupBG;
    public Color BossLevelPopupText;

    public Color AimBlob;
    public Color AimDots;
    public Color AimLighted;

    public UIColor Copy()
    {
        return new UIColor()
        {
            LevelBarCurrent = LevelBarCurrent,
            LevelBarNext = LevelBarNext,
            LevelBarBG = LevelBarBG,
            LevelDotsPassed = LevelDotsPassed,
            LevelDotsCurrent = LevelDotsCurrent,
            LevelDotsNext = LevelDotsNext,
            BossLevelProgressBar = BossLevelProgressBar,
            BossLevelPopupBG = BossLevelPopupBG,
            BossLevelPopupText = BossLevelPopupText,
            AimBlob = AimBlob,
            AimDots = AimDots,
            AimLighted = AimLighted
        };
    }
}

/// <summary>
/// These closed subclasses fix the element type, so the lists can be declared as concrete
/// serializable fields.
/// </summary>
[Serializable]
public class ReorderableColorPalette : ReorderableList<ColorPalette> { }

[Serializable]
public class ReorderableTargetColor : ReorderableList<Color> { }

[Serializable]
public class ReorderableTileSprites : ReorderableList<Sprite> { }
/// <summary>
/// Holds the color paletes
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Color Palette")]
public class LevelColorDetails : ScriptableObject
{
    public ReorderableColorPalette ColorPalette;
    public ReorderableTileSprites TileSprites;
}
