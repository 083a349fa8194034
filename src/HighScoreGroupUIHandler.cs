/*
 * Fills the high-score label once in Start with no decimals, e.g. 1234.6 becomes "1235".
 */
using GarnoNo;
using TMPro;
using UnityEngine;

public class HighScoreGroupUIHandler : RGMonoBehaviour
{
    [SerializeField] private TextMeshProUGUI highScoreText;

    private void Start()
    {
        highScoreText.text = UserDataManager.Instance.HighScore.ToString("F0");
    }

    private void Update()
    {
    }
}
