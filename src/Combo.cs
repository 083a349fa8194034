using System;

/// <summary>
/// One combo tier of ComboDetails, reached at ComboCount hits in a row.
/// </summary>
[Serializable]
public struct Combo
{
    public int ComboCount;
}
