using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One upgrade bar in the shop: name, "level/maxLevel", fill and the next level's price.
/// </summary>
public class UpgradeSlot : MonoBehaviour
{
    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Image levelFill;
    [SerializeField] private Text priceText;
    [SerializeField] private GameObject upgradeButton;

    public void SetSlot(int level, int price, int maxLevel, string name)
    {
        nameText.text = name;
        levelText.text = level + "/" + maxLevel;
        levelFill.fillAmount = maxLevel > 0 ? Mathf.Clamp01((float)level / maxLevel) : 0f;
        priceText.text = price.ToString();
    }

    public void ShowHideUpgradeButtons(bool show)
    {
        upgradeButton.SetActive(show);
    }
}
