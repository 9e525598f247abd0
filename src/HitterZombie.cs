/*
 * Runs a zombie that, when flagged as family, ends the game on any hit and plays a looping sound
 * until the level clears. Otherwise it loses health per hit, moves the shared blood effect to the
 * hit point, and at zero health ragdolls, reports the kill and is destroyed after 60 seconds.
 */
using UnityEngine;

public class HitterZombie : MonoBehaviour
{
    /// <summary>
    /// With 20 health, four hits of 5 damage kill it.
    /// </summary>
    private int health = 20;
    private Animator anim;
    private bool isDie;
    public bool isFamily;
    private bool isClear;
    AudioSource au;
    // Use this for initialization
    void Start()
    {

        anim = GetComponent<Animator>();
        if (isFamily)
        {

            au = GetComponent<AudioSource>();
            // The audio source is fetched only for family zombies, the only ones that schedule
            // PlaySound.
            InvokeRepeating("PlaySound", 2, 7f);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    void PlaySound()
    {
        if (!isClear)

            au.Play();
    }
    public void TakeDamage(int damage,Vector3 point)
    {
        if(isFamily)
        {
            isDie = true;
            Singlton<levelManager>.Instance.GameOver(0);
        }
        else
        {
            health -= damage;
            // Deactivating before the move and reactivating after re-enables the shared effect at
            // each new hit point.
            Singlton<levelManager>.Instance.blood.SetActive(false);
            Singlton<levelManager>.Instance.blood.transform.position = point;
            Singlton<levelManager>.Instance.blood.SetActive(true);
            if (health <= 0)
            {
                GetComponentInChildren<BoxCollider>().enabled = false;
                GetComponent<CapsuleCollider>().enabled = false;
                isDie = true;
                gameObject.AddComponent<Rigidbody>();
                anim.SetTrigger("Die");

                Singlton<levelManager>.Instance.ZombieKilled();
                Destroy(gameObject, 60f);
            }
        }        
    }
    private void OnTriggerEnter(Collider other)
    {
        // A dead zombie cannot clear the level.
        if (other.tag == "Player" && other.GetComponent<FPSPlayer>()&& !isDie)
        {
            isClear = true;
            Singlton<levelManager>.Instance.ClearLevel();
        }
    }
}
