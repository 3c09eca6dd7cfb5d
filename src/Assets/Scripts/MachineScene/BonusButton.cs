using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.MachineScene
{
    /// <summary>
    /// The bonus button: loading (its fill grows over the wait time) or ready.
    /// </summary>
    public class BonusButton : MonoBehaviour
    {
        public Button BonusBtn;
        public GameObject Loading;
        public Image Fill;

        /// <summary>
        /// The wait time is over.
        /// </summary>
        public bool Filled { get; set; }

        public bool IsBonusReady { get; set; }

        /// <summary>
        /// Shows the ready bonus, or the loading one.
        /// </summary>
        public void SetActive(bool ready)
        {
            // Exactly one of the two is shown at a time: the ready button, or the loading object.
            BonusBtn.gameObject.SetActive(ready);
            Loading.SetActive(!ready);
        }
    }
}
