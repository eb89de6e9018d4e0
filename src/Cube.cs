/*
 * A pickup that, when a Player-tagged collider enters its trigger, grants health, shield or energy
 * according to its serialized type, plays the matching sound and destroys itself.
 */
using UnityEngine;
using Controllers;

public class Cube : MonoBehaviour
{

    private enum type
    {
        hp,
        shield,
        energy
    }

    [SerializeField]
    private type myType;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Amounts come from entry 9 of the shop's enemy data, with energy read from its damage
            // field.
            switch (myType)
            {
                case type.hp:
                    PlayerController.instance.AddHP(ShopManager.enemiesData[9].health);
                    Managers.AudioManager.PlaySound("hpCube");
                    break;
                case type.shield:
                    PlayerController.instance.AddShield(ShopManager.enemiesData[9].shield);
                    Managers.AudioManager.PlaySound("shieldCube");
                    break;
                case type.energy:
                    PlayerController.instance.AddEnergy(ShopManager.enemiesData[9].damage);
                    Managers.AudioManager.PlaySound("energyCube");
                    break;
            }
            Destroy(gameObject);
        }
    }
}
