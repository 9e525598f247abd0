using UnityEngine;

public class ZombieHead : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void TakeDamage(int damage,Vector3 point) => transform.parent.GetComponent<Zombie>().TakeDamage(damage * 2, point);

    public void Attack() => transform.parent.GetComponent<Zombie>().Attack();

}
