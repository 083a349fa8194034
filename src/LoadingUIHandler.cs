/*
 * Loading screen that runs the base Start and then hides itself through its fade handler.
 */
using DG.Tweening;
using UnityEngine;

public class LoadingUIHandler : BaseUIHandler
{
    private MenuFadeHandler _menuFade;

    private MenuFadeHandler menuFade => _menuFade ?? (_menuFade = GetComponent<MenuFadeHandler>());

    protected void Start()
    {
        base.Start();
        menuFade.Disappear(false);
    }
}
