/*
 * Lets the player edit a color palette override. Start fills the dropdown with one entry per
 * palette from the level color manager, restores the saved dropdown index, and adopts either the
 * saved override or a Copy() of the selected palette. UpdateAllColors pushes every palette color
 * into its swatch Image and the dark toggle. Each click method opens the shared color picker
 * preset to that swatch's color and installs a callback that writes the applied color into both
 * the swatch and the palette. OnDisable stores the edited palette and dropdown index back into
 * user data, so the next Start restores them.
 */
using GarnoNo;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ColorOverrideHandler : RGMonoBehaviour
{
    /// <summary>
    /// Every click method shares this picker and overwrites its OnColorApplied, so an applied color
    /// goes only to the swatch opened most recently.
    /// </summary>
    [SerializeField]
    ColorPicker colorPicker;
    /// <summary>
    /// Its value indexes the level color manager's palette list, both when Start builds the options
    /// and when OnDisable saves the choice.
    /// </summary>
    public TMP_Dropdown Dropdown;

    [Header("Color Images")]
    [SerializeField]
    Image colorBackground;

    [SerializeField]
    Image colorBossStar;

    [SerializeField]
    Image colorBar;

    [SerializeField]
    Image colorUI;

    [SerializeField]
    Image colorTarget1;

    [SerializeField]
    Image colorTarget2;

    [SerializeField]
    Image colorLevelBarCurrent;

    [SerializeField]
    Image colorLevelBarNext;

    [SerializeField]
    Image colorLevelBarBG;

    [SerializeField]
    Image colorLevelDotsPassed;

    [SerializeField]
    Image colorLevelDotsCurrent;

    [SerializeField]
    Image colorLevelDotsNext;

    [SerializeField]
    Image colorBossProgressBar;

    [SerializeField]
    Image colorBossPopupBG;

    [SerializeField]
    Image colorBossPopupText;

    [SerializeField]
    Image colorAimBlob;

    [SerializeField]
    Image colorAimDots;

    [SerializeField]
    Image colorAimHighlight;

    /// <summary>
    /// Mirrors the palette's isDark flag; UpdateAllColors sets it and OnIsDarkToggle writes it
    /// back.
    /// </summary>
    [SerializeField]
    Toggle isDarkToggle;

    /// <summary>
    /// The palette being edited. It stays null until Start assigns it, and UpdateAllColors and
    /// every picker callback dereference it without a check, so Start must run first.
    /// </summary>
    public ColorPalette ColorOverridePalette { get; set; }

    // Start is called before the first frame update
    void Start()
    {
        // Null here means no override has been saved yet, which leads to the fallback after the
        // dropdown index is restored.
        ColorPalette userColorOverride = UserDataManager.Instance.ColorOverride;
        ReorderableColorPalette colorMapping = LevelColorManager.Instance.ColorDetails.ColorPalette;

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        int index = 0;
        // The loop variable is unused and only the count matters, so three palettes produce the
        // entries Palette0, Palette1 and Palette2 through the post-increment.
        foreach (ColorPalette t in colorMapping)
        {
            TMP_Dropdown.OptionData opt = new TMP_Dropdown.OptionData();
            opt.text = string.Format("Palette{0}", index++);
            options.Add(opt);
        }
        // The options are assigned before the value so the restored index refers to this list.
        Dropdown.options = options;

        // ColorOverridePalette is assigned only after this line, so the palette chosen below stays
        // in effect. With no saved override, the code takes a Copy() of the palette at this index
        // rather than the list entry itself, and UpdateAllColors then fills the swatches.
        Dropdown.value = colorOverrideDropdownIndex = UserDataManager.Instance.ColorOverrideDropdownIndex;

        // and copy off the selected palette
        if (userColorOverride == null)
            userColorOverride = colorMapping[Dropdown.value].Copy();

        // set palette
        ColorOverridePalette = userColorOverride;

        // update all colors
        UpdateAllColors();
    }

    /// <summary>
    /// Leaving the editor saves the edited palette and dropdown choice as the override.
    /// </summary>
    void OnDisable()
    {
        // With no palette yet, or no user data instance, there is nothing to save.
        if (ColorOverridePalette == null || UserDataManager.Instance == null) return;
        // The palette and the dropdown position are saved together, so Start can restore the
        // selection and the edits as a pair.
        UserDataManager.Instance.ColorOverride = ColorOverridePalette;
        UserDataManager.Instance.ColorOverrideDropdownIndex = Dropdown.value;
    }

    int colorOverrideDropdownIndex;
    /// <summary>
    /// Replaces the palette being edited with a fresh Copy() of the chosen entry and refreshes the
    /// swatches, so unsaved edits to the previous palette are dropped. The index must fall within
    /// the palette list.
    /// </summary>
    public void OnDropDownChange(int index)
    {
        // this is the palette to use
        ColorOverridePalette = LevelColorManager.Instance.ColorDetails.ColorPalette[index].Copy();

        UpdateAllColors();
    }

    /// <summary>
    /// Also repairs the palette so the click callbacks can index it: it creates TargetColor if it
    /// is null, pads that list to two entries, and creates UIColorss if it is null.
    /// </summary>
    public void UpdateAllColors()
    {
        OnColorChanged(colorBackground, ColorOverridePalette.BackgroundColor);
        OnColorChanged(colorBossStar, ColorOverridePalette.BossStarColor);
        OnColorChanged(colorBar, ColorOverridePalette.BarColor);
        OnColorChanged(colorUI, ColorOverridePalette.UIColor);
        if (ColorOverridePalette.TargetColor == null)
            ColorOverridePalette.TargetColor = new List<Color>();
        // Example: a TargetColor list with one entry gets white appended at index 1, so the second
        // target swatch shows white and that white is kept in the palette.
        if (ColorOverridePalette.TargetColor.Count < 1)
            ColorOverridePalette.TargetColor.Add(Color.white);
        OnColorChanged(colorTarget1, ColorOverridePalette.TargetColor[0]);
        if (ColorOverridePalette.TargetColor.Count < 2)
            ColorOverridePalette.TargetColor.Add(Color.white);
        OnColorChanged(colorTarget2, ColorOverridePalette.TargetColor[1]);
        if (ColorOverridePalette.UIColorss == null)
            ColorOverridePalette.UIColorss = new UIColor();
        OnColorChanged(colorLevelBarCurrent, ColorOverridePalette.UIColorss.LevelBarCurrent);
        OnColorChanged(colorLevelBarNext, ColorOverridePalette.UIColorss.LevelBarNext);
        OnColorChanged(colorLevelBarBG, ColorOverridePalette.UIColorss.LevelBarBG);
        OnColorChanged(colorLevelDotsPassed, ColorOverridePalette.UIColorss.LevelDotsPassed);
        OnColorChanged(colorLevelDotsCurrent, ColorOverridePalette.UIColorss.LevelDotsCurrent);
        OnColorChanged(colorLevelDotsNext, ColorOverridePalette.UIColorss.LevelDotsNext);
        OnColorChanged(colorBossProgressBar, ColorOverridePalette.UIColorss.BossLevelProgressBar);
        OnColorChanged(colorBossPopupBG, ColorOverridePalette.UIColorss.BossLevelPopupBG);
        OnColorChanged(colorBossPopupText, ColorOverridePalette.UIColorss.BossLevelPopupText);
        OnColorChanged(colorAimBlob, ColorOverridePalette.UIColorss.AimBlob);
        OnColorChanged(colorAimDots, ColorOverridePalette.UIColorss.AimDots);
        OnColorChanged(colorAimHighlight, ColorOverridePalette.UIColorss.AimLighted);
        // Setting isOn on a Unity Toggle raises onValueChanged when the state changes, so any
        // listener receives the palette's own value.
        isDarkToggle.isOn = ColorOverridePalette.isDark;
    }

    /// <summary>
    /// Writes straight into the palette. No swatch shows this flag, so nothing needs refreshing.
    /// </summary>
    public void OnIsDarkToggle(bool val)
    {
        ColorOverridePalette.isDark = val;
    }

    /// <summary>
    /// Changes only the swatch. The callers write the palette field themselves.
    /// </summary>
    void OnColorChanged(Image colorImage, Color color)
    {
        colorImage.color = color;
    }

    /// <summary>
    /// Sets the pattern every click method follows: preset the picker, install a callback that
    /// updates the swatch and one palette field, then show the picker.
    /// </summary>
    public void OnBackgroundColorClick()
    {
        // The swatch color matches the palette after UpdateAllColors, so the picker opens on the
        // current palette value.
        colorPicker.CurrentColor = colorBackground.color;
        // The lambda reads ColorOverridePalette when the color is applied, not when it is
        // set. If the dropdown changes in between, the color goes into the newly selected
        // palette.
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorBackground, color);
            ColorOverridePalette.BackgroundColor = color;
        };
        // Activating the picker's GameObject shows it. The callback runs only when the picker
        // applies a color.
        colorPicker.gameObject.SetActive(true);
    }

    public void OnBossStarColorClick()
    {
        colorPicker.CurrentColor = colorBossStar.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorBossStar, color);
            ColorOverridePalette.BossStarColor = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnBarColorClick()
    {
        colorPicker.CurrentColor = colorBar.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorBar, color);
            ColorOverridePalette.BarColor = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnUIColorClick()
    {
        colorPicker.CurrentColor = colorUI.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorUI, color);
            ColorOverridePalette.UIColor = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnTarget1ColorClick()
    {
        colorPicker.CurrentColor = colorTarget1.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorTarget1, color);
            // Pads the list before the indexed write so it cannot go out of range. This relies on
            // TargetColor being non-null, which UpdateAllColors ensures.
            if (ColorOverridePalette.TargetColor.Count < 1)
                ColorOverridePalette.TargetColor.Add(Color.white);
            ColorOverridePalette.TargetColor[0] = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnTarget2ColorClick()
    {
        colorPicker.CurrentColor = colorTarget2.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorTarget2, color);
            // Example: with one entry, white is appended and then overwritten with the applied
            // color at index 1.
            if (ColorOverridePalette.TargetColor.Count < 2)
                ColorOverridePalette.TargetColor.Add(Color.white);
            ColorOverridePalette.TargetColor[1] = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnLevelBarCurrentColorClick()
    {
        colorPicker.CurrentColor = colorLevelBarCurrent.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorLevelBarCurrent, color);
            // The same null guard appears in every UI color callback, so each can run on its own
            // even if the palette has no UIColorss object.
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.LevelBarCurrent = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnLevelBarNextColorClick()
    {
        colorPicker.CurrentColor = colorLevelBarNext.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorLevelBarNext, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.LevelBarNext = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnLevelBarBGColorClick()
    {
        colorPicker.CurrentColor = colorLevelBarBG.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorLevelBarBG, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.LevelBarBG = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnLevelDotsPassedColorClick()
    {
        colorPicker.CurrentColor = colorLevelDotsPassed.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorLevelDotsPassed, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.LevelDotsPassed = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnLevelDotsCurrentColorClick()
    {
        colorPicker.CurrentColor = colorLevelDotsCurrent.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorLevelDotsCurrent, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.LevelDotsCurrent = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnLevelDotsNextColorClick()
    {
        colorPicker.CurrentColor = colorLevelDotsNext.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorLevelDotsNext, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.LevelDotsNext = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnBossProgressBarColorClick()
    {
        colorPicker.CurrentColor = colorBossProgressBar.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorBossProgressBar, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.BossLevelProgressBar = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnBossPopupBGColorClick()
    {
        colorPicker.CurrentColor = colorBossPopupBG.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorBossPopupBG, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.BossLevelPopupBG = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnBossPopupTextColorClick()
    {
        colorPicker.CurrentColor = colorBossPopupText.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorBossPopupText, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.BossLevelPopupText = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnAimBlobColorClick()
    {
        colorPicker.CurrentColor = colorAimBlob.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorAimBlob, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.AimBlob = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    public void OnAimDotsColorClick()
    {
        colorPicker.CurrentColor = colorAimDots.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorAimDots, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.AimDots = color;
        };
        colorPicker.gameObject.SetActive(true);
    }

    /// <summary>
    /// This swatch maps to the palette's AimLighted field.
    /// </summary>
    public void OnAimHighlightClick()
    {
        colorPicker.CurrentColor = colorAimHighlight.color;
        colorPicker.OnColorApplied = (Color color) =>
        {
            OnColorChanged(colorAimHighlight, color);
            if (ColorOverridePalette.UIColorss == null)
                ColorOverridePalette.UIColorss = new UIColor();
            ColorOverridePalette.UIColorss.AimLighted = color;
        };
        colorPicker.gameObject.SetActive(true);
    }
}
