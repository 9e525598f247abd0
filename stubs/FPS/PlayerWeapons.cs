// Working replacement of the first-person kit's PlayerWeapons (not the kit's code): the weapons in order, one active at a time.
using UnityEngine;

public class PlayerWeapons : MonoBehaviour
{
    public GameObject[] weaponOrder;

    public void SelectWeaponLocal(int weaponNumber)
    {
        for (int i = 0; i < weaponOrder.Length; i++)
        {
            weaponOrder[i].SetActive(i == weaponNumber);
        }
    }
}
