/*
 * Passes trigger enter and exit events from Player-tagged colliders to the Zombie on the parent
 * object. This object's name picks the attack-range or chase-range handler, and any other name is
 * ignored.
 */
using UnityEngine;

public class PlayerDetection : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            // This assumes the parent has a Zombie component.
            if (transform.name == "ZombieAttack")
                transform.parent.GetComponent<Zombie>().PlayerEnterInAttackRange();
            else if (transform.name == "ZombieChase")
                transform.parent.GetComponent<Zombie>().PlayerEnterInChaseRange();
        }

    }
    private void OnTriggerExit(Collider other)
    {
        if(other.tag == "Player")
        {
            if (transform.name == "ZombieAttack")
                transform.parent.GetComponent<Zombie>().PlayerOuFromtAttackRange();
            else if (transform.name == "ZombieChase")
                transform.parent.GetComponent<Zombie>().PlayerOuFromtChaseRange();

        }

    }



}
