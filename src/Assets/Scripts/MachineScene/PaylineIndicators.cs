/*
 * Groups the machine's payline lights. Each payline drives two PaylineIndicator objects, the plain
 * one and its Right twin, and the pair is switched, blinked and stopped together. Blink keeps the
 * Coroutine handle for each indicator so that BlinkStop can stop it later on the same indicator
 * that started it and then restore that indicator's lit state.
 */
using Assets.Model.Enums;
using UnityEngine;

namespace Assets.Scripts.MachineScene
{
    public class PaylineIndicators : MonoBehaviour
    {

        public PaylineIndicator Top, Middle, Bottom, TopCross, BottomCross, TopRight, MiddleRight, BottomRight, TopCrossRight, BottomCrossRight;

        /// <summary>
        /// One handle per indicator, null until its first blink. Each new Blink of a payline
        /// overwrites the earlier handle.
        /// </summary>
        public Coroutine CoroutineTop, CoroutineMiddle, CoroutineBottom, CoroutineTopCross, CoroutineBottomCross,
            CoroutineTopRight, CoroutineMiddleRight, CoroutineBottomRight, CoroutineTopCrossRight, CoroutineBottomCrossRight;
        
        /// <summary>
        /// Payline values outside the five cases change nothing.
        /// </summary>
        public void SetActive(bool active, Payline payline)
        {
            switch (payline)
            {
                case Payline.Top:
                    Top.SetActive(active);
                    TopRight.SetActive(active);
                    break;
                case Payline.Middle:
                    Middle.SetActive(active);
                    MiddleRight.SetActive(active);
                    break;
                case Payline.Bottom:
                    Bottom.SetActive(active);
                    BottomRight.SetActive(active);
                    break;
                case Payline.TopCross:
                    TopCross.SetActive(active);
                    TopCrossRight.SetActive(active);
                    break;
                case Payline.BottomCross:
                    BottomCross.SetActive(active);
                    BottomCrossRight.SetActive(active);
                    break;
            }
        }

        /// <summary>
        /// Also updates each indicator's IsActive flag, which BlinkStop reads to decide what to
        /// show after a blink.
        /// </summary>
        public void SetAllActive(bool active)
        {
            Top.SetActive(active);
            Middle.SetActive(active);
            Bottom.SetActive(active);
            TopCross.SetActive(active);
            BottomCross.SetActive(active);
            TopRight.SetActive(active);
            MiddleRight.SetActive(active);
            BottomRight.SetActive(active);
            TopCrossRight.SetActive(active);
            BottomCrossRight.SetActive(active);
        }

        public void Blink(Payline payline)
        {
            switch (payline)
            {
                case Payline.Top:
                    // The coroutine runs on the indicator itself rather than on this object, so
                    // StopCoroutine in PaylineIndicator.BlinkStop can find it.
                    CoroutineTop = Top.StartCoroutine(Top.Blink());
                    CoroutineTopRight = TopRight.StartCoroutine(TopRight.Blink());
                    break;
                case Payline.Middle:
                    CoroutineMiddle = Middle.StartCoroutine(Middle.Blink());
                    CoroutineMiddleRight = MiddleRight.StartCoroutine(MiddleRight.Blink());
                    break;
                case Payline.Bottom:
                    CoroutineBottom = Bottom.StartCoroutine(Bottom.Blink());
                    CoroutineBottomRight = BottomRight.StartCoroutine(BottomRight.Blink());
                    break;
                case Payline.TopCross:
                    CoroutineTopCross = TopCross.StartCoroutine(TopCross.Blink());
                    CoroutineTopCrossRight = TopCrossRight.StartCoroutine(TopCrossRight.Blink());
                    break;
                case Payline.BottomCross:
                    CoroutineBottomCross = BottomCross.StartCoroutine(BottomCross.Blink());
                    CoroutineBottomCrossRight = BottomCrossRight.StartCoroutine(BottomCrossRight.Blink());
                    break;
            }
        }

        /// <summary>
        /// Calls all ten indicators. Handles that are still null are skipped inside BlinkStop,
        /// which still relights any indicator whose IsActive is set.
        /// </summary>
        public void BlinkStop()
        {
            Top.BlinkStop(CoroutineTop);
            Middle.BlinkStop(CoroutineMiddle);
            Bottom.BlinkStop(CoroutineBottom);
            TopCross.BlinkStop(CoroutineTopCross);
            BottomCross.BlinkStop(CoroutineBottomCross);
            TopRight.BlinkStop(CoroutineTopRight);
            MiddleRight.BlinkStop(CoroutineMiddleRight);
            BottomRight.BlinkStop(CoroutineBottomRight);
            TopCrossRight.BlinkStop(CoroutineTopCrossRight);
            BottomCrossRight.BlinkStop(CoroutineBottomCrossRight);
        }
    }
}
