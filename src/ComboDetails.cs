/*
 * Looks up combo tiers and sorts the list by ComboCount once, before the first lookup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Contains details about combo in a collection which combo mechanics use.
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Combo Details")]
public class ComboDetails : ScriptableObject
{
    public int MinimumCombo = 10;

    public List<Combo> Combos;

    private bool isInitialized = false;

    public Combo GetCombo(int comboAmount)
    {
        if (!isInitialized)
        {
            Combos = Combos.OrderBy(o => o.ComboCount).ToList();
            isInitialized = true;
        }

        Combo prevCombo = new Combo();

        // Returns the first tier whose ComboCount is above comboAmount, else the last tier; counts
        // 5, 10 and 20 with amount 12 give the tier for 20. An empty list yields a new Combo.
        for (int i = 0; i < Combos.Count; i++)
        {
            prevCombo = Combos[i];
            if (prevCombo.ComboCount > comboAmount) break;
        }

        return prevCombo;
    }
}
