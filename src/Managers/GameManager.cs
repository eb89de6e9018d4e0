/*
 * Keeps the player's money in PlayerPrefs, mirrors it into shop texts, and on mission completion
 * rolls chances for extra trucks and helicopters before paying a reward. Other scripts reach it
 * through the lazily found Instance. On build index 1, Start and OnDestroy pair the GBNHZshow
 * interval calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Managers
{
    public class GameManager : MonoBehaviour  
    {
        /// <summary>
        /// Found on first access and cached; null when the scene has no GameManager, so callers
        /// need a guard there.
        /// </summary>
        public static GameManager Instance
        {
            get
            {
                if (instance == null)
				{
					instance = FindObjectOfType<GameManager>();
                }
                
                return instance;
            }            
        }

        /// <summary>
        /// Every read and write goes through PlayerPrefs, so the balance outlives scene loads
        /// without a field.
        /// </summary>
        public static int Money
        {
            get { return PlayerPrefs.GetInt("Money", 0); }
            set { PlayerPrefs.SetInt("Money", value); }
        }
        
        [SerializeField] private Text[] moneyShopTexts;

        private int missionNo = 1;

        private static GameManager instance;
        
        void Awake()
        {
            // Time.timeScale persists across scene loads, so a 0 left by SetPause is undone here.
            Time.timeScale = 1.0f;
        }

        void Start()
        {
            RefreshMoneyTexts();
            
            if (SceneManager.GetActiveScene().buildIndex == 1)
            {				FlurryEvents.Instance.StringEvent("Start Level 1");
                GBNHZshow.StartInterval("interval");
            }
        }
		
		void OnDestroy()
        {
            if (SceneManager.GetActiveScene().buildIndex == 1)
            {
                GBNHZshow.StopInterval("interval");				
            }	
		}

        public void OnMissionStart()
        {
        }
        
        public void OnMissionDone()
        {
            // At mission 4 with no trucks the chance is 0.5+0.2 = 0.7; with one truck it is
            // 0.1+0.04 = 0.14, and that branch spawns two.
            if (EnemyManager.Instance.TrucksCount < 1 && Random.Range(0f, 1f) < 0.5f + 0.05f * MissionManager.Instance.MissionNumber)
            {
                EnemyManager.Instance.SpawnMilitaryTruck();
            }
            else if (EnemyManager.Instance.TrucksCount == 1 && Random.Range(0f, 1f) < 0.1f + 0.01f * MissionManager.Instance.MissionNumber)
            {
                EnemyManager.Instance.SpawnMilitaryTruck();
                EnemyManager.Instance.SpawnMilitaryTruck();
            }
                
            // Rolled independently of the trucks; at mission 4 the chances are 0.29 with none
            // alive and 0.07 with one.
            if (EnemyManager.Instance.HelicoptersCount < 1 && Random.Range(0f, 1f) < 0.25f + 0.01f * MissionManager.Instance.MissionNumber)
            {
                EnemyManager.Instance.SpawnHelicopter();                
            }
            else if (EnemyManager.Instance.HelicoptersCount == 1 && Random.Range(0f, 1f) < 0.05f + 0.005f * MissionManager.Instance.MissionNumber)
            {
                EnemyManager.Instance.SpawnHelicopter();               
            }
            
            // At mission 4 this pays (100+200)*2 = 600.
            AddMoney((100 + 50 * MissionManager.Instance.MissionNumber)*2);
        }

        public void OnObjectKill()
        {
        }

        public void OnHelicopterKill()
        {
        }

        public void OnTruckKill()
        {
        }

        public void OnSoldierKill()
        {
        }

        public void AddMoney(int amount)
        {
            // Clamped at zero, so a negative amount cannot drop the balance below 0; the UiManager
            // may be absent.
            Money = Mathf.Max(0, Money + amount);
            if (UiManager.Instance != null)
            {
                UiManager.Instance.MoneyChangeAnim();
                UiManager.Instance.UpdateInfoPanel();
            }
            RefreshMoneyTexts();
            if (amount > 0)
            {
                AudioManager.PlaySound("Coin", 1f);
            }
        }
		
		
		
		public void RewadShop() {
            // The GBNHZinit value is truncated to int before being added.
            AddMoney((int)GBNHZinit.GetDelay("reward1"));
        }

        private void RefreshMoneyTexts()
        {
            for (int i = 0; i < moneyShopTexts.Length; i++)
            {
                if(moneyShopTexts[i] != null)
                    moneyShopTexts[i].text = Money.ToString();
            }
        }

        public bool CheckMoney(int amount)
        {
            return Money >= amount;
        }

        public void SpentMoney(int amount)
        {
            // No clamp, animation or sound here, unlike AddMoney; CheckMoney is the matching
            // affordability test.
            Money -= amount;
            RefreshMoneyTexts();
        }

        public void SetPause(bool pause)
        {
            if (pause)
                Time.timeScale = 0f;
            else
                Time.timeScale = 1.0f;
        }
        public void OnClickPause()
        {
            GBNHZshow.Show("pause");
        }

        public void ButtonShop()
        {
			FlurryEvents.Instance.StringEvent("Shop");
            // MenuManager reads this flag once the menu finishes loading and opens the shop panel.
            PlayerPrefs.SetInt("ToShop", 1);
            LoadingManager.Instance.LoadSceneAsync("Menu");
        }
    }
}
