/*
 * Sequences fades between menus in uis, looked up by their Type, and returns the total delay so
 * callers can time later steps.
 */
namespace GarnoNo
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class UIHandler : RGMonoBehaviour
    {
        [SerializeField] private List<MenuFadeHandler> uis;

        /// <summary>
        /// The hiding duration plus betweenDelay becomes the appear delay, and Appear's return
        /// value is added to it. If Disappear returns 0.3, betweenDelay is 0.1 and Appear returns
        /// 0.3, the total is 0.7. A missing entry is logged and skipped.
        /// </summary>
        public float Transition(UIHandlerType fromType,UIHandlerType toType, float betweenDelay = 0 ) {
            var from = uis.FirstOrDefault(o => o.Type == fromType);
            var to = uis.FirstOrDefault(o => o.Type == toType);
            float totalDelay = 0;
            if (from != null) totalDelay += from.Disappear() + betweenDelay;
            else Debug.LogErrorFormat("Null From Type: {0}", fromType);
            if (to != null) totalDelay += to.Appear(totalDelay);
            else Debug.LogErrorFormat("Null To Type: {0}", toType);
            return totalDelay;
        }

        public float TransitionTo(UIHandlerType toType, float initialDelay = 0)
        {
            var to = uis.FirstOrDefault(o => o.Type == toType);
            float totalDelay = initialDelay;
            if (to != null) totalDelay += to.Appear(totalDelay);
            else Debug.LogErrorFormat("Null To Type: {0}", toType);
            return totalDelay;
        }

        /// <summary>
        /// Indexes uis by the enum's integer value instead of matching Type, so list order must
        /// match the enum.
        /// </summary>
        public float FadeOutSingle(UIHandlerType ui)
        {
            return uis[(int)ui].Disappear();
        }

    }
}
