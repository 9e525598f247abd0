// Working replacement of the first-person kit's WeaponBehavior (not the kit's code): a weapon's ammunition.
using UnityEngine;

public class WeaponBehavior : MonoBehaviour
{
    public int ammo;
}
