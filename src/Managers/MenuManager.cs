/*
 * Drives the menu scene: creates a persistent Location object when none is tagged, keeps a loading
 * panel up until GBNHZinit fires its load callback, then opens the shop if the flag requests it.
 */
using UnityEngine;

namespace Managers
{
public class MenuManager : MonoBehaviour {

    [SerializeField]
    private GameObject loadingPanel;

    [SerializeField]
    private GameObject locationPrefab;

    [SerializeField]
    private GameObject shopPanel;

    [SerializeField]
    private GameObject menuPanel;
	
	private void Start(){
        // DontDestroyOnLoad keeps the instance across reloads, so this tag check avoids
        // duplicates.
        if (GameObject.FindGameObjectWithTag("Location")==null)
        {
            var o=Instantiate(locationPrefab);
            DontDestroyOnLoad(o);
        }
    }

    void OnEnable()
    {
        loadingPanel.SetActive(true);
		GBNHZinit.AddOnLoadListener(OnAdsLoaded);
		AudioManager.PlayMusic("Menu", 1f);
    }

    void OnDisable()
    {
        GBNHZinit.RemoveOnLoadListener(OnAdsLoaded);
    }

    void OnAdsLoaded(bool ok)
    {
        loadingPanel.SetActive(false);
        // Clearing the flag lets later menu visits open normally.
        if (PlayerPrefs.GetInt("ToShop", 0) != 0)
        {
            PlayerPrefs.SetInt("ToShop", 0);
            ShowShop();
        }
    }

    public void ShowShop()
    {
        shopPanel.SetActive(true);
        menuPanel.SetActive(false);
    }
}
}
