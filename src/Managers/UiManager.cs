/*
 * Drives the HUD from calls made elsewhere. UpdateInfoPanel refreshes the bars from the hero and
 * the money text from GameManager, and UpdateGui switches the robot and dragon button sets by
 * flight state. The crosshair both marks the aim point and, through CrosshairRay, supplies the
 * world ray through it. The only per-frame work is hiding the health-change text when its time is
 * up. Start hides that text and the lose panel and clears the wanted stars.
 */
using Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Managers
{
    /// <summary>
    /// The game scene's HUD. The menu scene has none, so Instance is null there.
    /// </summary>
    public class UiManager : MonoBehaviour
    {
        public static UiManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UiManager>();
                }

                return instance;
            }
        }

        [SerializeField] private Image healthBar;
        [SerializeField] private Image shieldBar;
        [SerializeField] private Image energyBar;
        [SerializeField] private Text moneyText;
        [SerializeField] private Animator moneyAnimator;
        [SerializeField] private GameObject crosshair;
        [SerializeField] private GameObject[] robotButtons;
        [SerializeField] private GameObject[] dragonButtons;
        [SerializeField] private Text healthChangeText;
        [SerializeField] private float healthChangeShowTime = 1f;
        [SerializeField] private GameObject losePanel;
        [SerializeField] private GameObject[] wantedStars;

        /// <summary>
        /// This is the absolute Time.time at which the text hides. With a show time of 1, a change
        /// at time 10 hides at 11, and a second change at 10.5 pushes that to 11.5.
        /// </summary>
        private float healthChangeHideTime;

        private static UiManager instance;

        private void Start()
        {
            healthChangeText.gameObject.SetActive(false);
            losePanel.SetActive(false);
            ChangeWantedLevel(0);
        }

        private void Update()
        {
            if (healthChangeText.gameObject.activeSelf && Time.time >= healthChangeHideTime)
            {
                healthChangeText.gameObject.SetActive(false);
            }
        }

        public void CrosshairPos(Vector3 screenPosition, bool show)
        {
            // When hidden, the crosshair keeps its last position.
            crosshair.SetActive(show);
            if (show)
            {
                crosshair.transform.position = screenPosition;
            }
        }

        public bool CrosshairRay(out Ray ray)
        {
            // The ray depends on the crosshair being active, so it fails whenever CrosshairPos
            // last hid the crosshair. It is cast through the same screen position CrosshairPos
            // stored.
            if (crosshair.activeSelf)
            {
                ray = Camera.main.ScreenPointToRay(crosshair.transform.position);
                return true;
            }

            ray = default(Ray);
            return false;
        }

        public void UpdateInfoPanel()
        {
            PlayerController player = PlayerController.instance;
            healthBar.fillAmount = Fill(player.Health, player.HealthMax);
            shieldBar.fillAmount = Fill(player.Shield, player.ShieldMax);
            energyBar.fillAmount = Fill(player.Energy, player.EnergyMax);
            moneyText.text = GameManager.Money.ToString();
        }

        public void UpdateGui()
        {
            bool flying = PlayerController.instance.CurrentState == PlayerController.State.Flying;
            foreach (GameObject button in robotButtons)
            {
                button.SetActive(!flying);
            }
            foreach (GameObject button in dragonButtons)
            {
                button.SetActive(flying);
            }
        }

        public void HealthChangeAnim(int amount)
        {
            // Positive amounts get an explicit plus sign, negatives already carry their minus, and
            // zero shows as "0".
            healthChangeText.text = amount > 0 ? "+" + amount : amount.ToString();
            healthChangeText.gameObject.SetActive(true);
            healthChangeHideTime = Time.time + healthChangeShowTime;
        }

        public void MoneyChangeAnim()
        {
            moneyAnimator.SetTrigger("Change");
        }

        public void ShowLosePanel(bool show)
        {
            losePanel.SetActive(show);
        }

        public void ChangeWantedLevel(int level)
        {
            for (int i = 0; i < wantedStars.Length; i++)
            {
                // Stars light from the first: level 2 with five stars shows two. A level above the
                // star count lights them all, and a level of 0 or less lights none.
                wantedStars[i].SetActive(i < level);
            }
        }

        // A max of 0 (an upgrade level without shield, say) shows an empty bar instead of NaN.
        private static float Fill(float value, int max)
        {
            // For example, health 30 of 120 gives a quarter-full bar, and a value above its max is
            // clamped to a full bar.
            return max > 0 ? Mathf.Clamp01(value / max) : 0f;
        }
    }
}
