/*
 * Drives a zombie enemy through four states: roaming level waypoints, walking to where a shot was
 * heard, chasing and attacking. Range calls, the level manager's FireShoot event and damage all
 * update flags and then call ChangeState. ChangeState picks the state, resets the animator bools,
 * stops running coroutines and restarts movement. The Wonder coroutine steers the NavMeshAgent in
 * the two walking states, Update steers the chase, and LateUpdate turns the body and idles the
 * animation while the agent stands still. A resource is claimed from the level manager to chase or
 * attack, and handed back on death.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityStandardAssets.Water;
using System.Collections;


/// <summary>
/// Wonder roams the level's wander points; CheckPoint walks to the position of a heard shot.
/// </summary>
public enum NpcStates {Wonder, Chase, Attack, CheckPoint}

public class Zombie : MonoBehaviour
{
    public int health = 100;
    public int listenSoundDistance = 50;
    /// <summary>
    /// Sets how many attack bools can be chosen, e.g. 2 picks isAttack1 or isAttack2.
    /// </summary>
    [Range(1, 4)]
    public int attackCount = 4;
    /// <summary>
    /// Set only by the Enter/Out methods and HearedSound; ChangeState reads them to pick the state.
    /// </summary>
    public bool isPlayerInChaseRange, isPlayerInViewRange, isPlayerInAttackRange, isLisendSound;
    public float walkSpeed, RunSpeed;
    public bool canUseAnimationSpeed = true;
    public int damage;
    public float speedWithAnimation;

    /// <summary>
    /// Cleared when a sound is heard and set again five seconds later, so shots inside that window
    /// are ignored.
    /// </summary>
    private bool canListenSound = true;
    private bool idelAnimation = true;
    
    private string attackName = "isAttack1";

    private NpcStates currentState;
    private NavMeshAgent nav;
    private Animator anim;
    private Rigidbody rb;

    /// <summary>
    /// Converts a movement speed into an animator speed so the animation keeps pace with the agent.
    /// </summary>
    private float animationRatio;
    private bool walkAnimation, runAnimation, attackAnimation;
    private GameObject target;
    private Vector3 checkPoint;
    private int currentPoint;
    private bool isDie;

    private GameObject resource;
    /// <summary>
    /// Set to true by Attack, Chase and CheckPoint and never cleared, so any later roaming picks
    /// random waypoints.
    /// </summary>
    private bool isRandom;
    private AudioSource loopAudio,sfxAudio;

    void Start()
    {

        // E.g. speedWithAnimation 2 and RunSpeed 4 give an animator speed of 0.5 * 4 = 2 while
        // running.
        animationRatio = 1f / speedWithAnimation;
        damage =  Mathf.Clamp(5+PlayerPrefs.GetInt("gamePlayed")%2, 10, 20);
        nav = GetComponent<NavMeshAgent>();
        anim = GetComponentInChildren<Animator>();

        Singlton<levelManager>.Instance.FireShoot += HearedSound;
        Singlton<levelManager>.Instance.Stop += stop;
        // Replaces the inspector value with an integer from 50 to 99.
        health = Random.Range(50, 100);
        target = Singlton<levelManager>.Instance.zombieWanderPoints[currentPoint];
        // The first call lands in Wonder, since no range flag or sound flag is set yet, and starts
        // roaming toward waypoint 0.
        ChangeState();

        sfxAudio = GetComponent<AudioSource>();

        // Expects at least three children; if several carry an AudioSource, the last one found
        // becomes the looping source.
        for (int i = 0; i < 3; i++) {
            if (transform.GetChild(i).GetComponent<AudioSource>()) {
                loopAudio = transform.GetChild(i).GetComponent<AudioSource>();
            }       
        }
            
        loopAudio.clip = Singlton<levelManager>.Instance.znormal[Random.Range(0,Singlton<levelManager>.Instance.znormal.Length)];
        loopAudio.volume = 0.05f;
        loopAudio.loop = true;
        loopAudio.Play();
    }

    public void PlayerEnterInViewRange()
    {
        isPlayerInViewRange = true;
        ChangeState();
    }

    public void PlayerOuFromtViewRange()
    {
        isPlayerInViewRange = false;
        ChangeState();
    }

    public void PlayerEnterInChaseRange()
    {
        var pos = Singlton<levelManager>.Instance.player.transform.position;
        // Keeps its own height, so it turns only around the vertical axis.
        transform.LookAt(new Vector3(pos.x, transform.position.y, pos.z));

        isPlayerInChaseRange = true;
        ChangeState();
    }

    public void PlayerOuFromtChaseRange()
    {
        isPlayerInChaseRange = false;
        ChangeState();
    }

    public void PlayerEnterInAttackRange()
    {
        isPlayerInAttackRange = true;
        ChangeState();
    }

    public void PlayerOuFromtAttackRange()
    {
        isPlayerInAttackRange = false;
        ChangeState();
    }

    void ChangeState()
    {
        if (isDie) return;
        // Attack range outranks view or chase range, and both need a held or available resource;
        // without one the zombie keeps roaming. A heard sound only matters when the player is in
        // no range.
        if (isPlayerInViewRange || isPlayerInChaseRange)
        {
            if (isPlayerInAttackRange)
            {
                if (resource != null || Singlton<levelManager>.Instance.HasResorce())
                    currentState = NpcStates.Attack;
                else
                    currentState = NpcStates.Wonder;
            }
            else
            {
                if (resource != null || Singlton<levelManager>.Instance.HasResorce())
                    currentState = NpcStates.Chase;
                else
                    currentState = NpcStates.Wonder;
            }
        }
        else
        {
            if (isPlayerInAttackRange)
            {
                if (resource != null || Singlton<levelManager>.Instance.HasResorce())
                    currentState = NpcStates.Attack;
                else
                    currentState = NpcStates.Wonder;
            }
            else
            {

                if(isLisendSound)
                    currentState = NpcStates.CheckPoint;
                else
                    currentState = NpcStates.Wonder;
            }
        }

        // Clears every animation flag so that only the flags for the new state end up true.
        walkAnimation = false;
        runAnimation = false;
        attackAnimation = false;

        anim.SetBool("isWalk", false);
        anim.SetBool("isRun", false);
        anim.SetBool("isAttack1", false);
        anim.SetBool("isAttack2", false);
        anim.SetBool("isAttack3", false);
        anim.SetBool("isAttack4", false);
        // Ends any running Wonder coroutine, so at most one movement loop is active after each
        // state change.
        StopAllCoroutines();

        if (currentState == NpcStates.Attack)
        {
            GetResource();
            // E.g. attackCount 4 gives Random.Range(0,4) in 0..3, so isAttack1 to isAttack4.
            attackName = "isAttack" + (1+Random.Range(0,attackCount));
            
            attackAnimation = true;
            // The agent halts while attacking; SetDestination starts it again in the walking
            // states.
            nav.isStopped = true;
            anim.speed = 1;
            isRandom = true;
        }
        else if (currentState == NpcStates.Chase)
        {
            GetResource();

            anim.SetBool("isRun", true);
            runAnimation = true;
          

            if (canUseAnimationSpeed)
                anim.speed = animationRatio * RunSpeed;
            nav.speed = RunSpeed;
            isRandom = true;
        }
        else if(currentState == NpcStates.CheckPoint)
        {
            
            anim.SetBool("isWalk", true);
            walkAnimation = true;

            if (canUseAnimationSpeed)
                anim.speed = animationRatio * walkSpeed;
            nav.speed = walkSpeed;
            StartCoroutine(Wonder());
            isRandom = true;
        }
        else
        {
            
            anim.SetBool("isWalk", true);
            walkAnimation = true;

            if (canUseAnimationSpeed)
                anim.speed = animationRatio * walkSpeed;
            nav.speed = walkSpeed;

            StartCoroutine(Wonder());
        }

        // Applies the flags chosen above; attackName stays false for every state but Attack.
        anim.SetBool("isWalk", walkAnimation);
        anim.SetBool("isRun", runAnimation);
        anim.SetBool(attackName, attackAnimation);

    }

    void SetDestination(Vector3 pos)
    {
        // Skips the agent once it is disabled by death or by stop.
        if (nav.isActiveAndEnabled)
        {
            nav.isStopped = false;
            nav.SetDestination(pos);
        }
    }

    IEnumerator Wonder()
    {
        while (currentState == NpcStates.Wonder)
        {
            // Checks progress once every two seconds.
            yield return new WaitForSeconds(2);
            // Any exception in the step is swallowed, so roaming keeps running.
            try { 
                // Within 5 units of the waypoint, a new one is chosen; otherwise the agent keeps
                // walking toward it.
                if (Vector3.Distance(transform.position, target.transform.position) <= 5)
                {
                    if (Singlton<levelManager>.Instance.choseRandom || isRandom)
                        currentPoint = Random.Range(0, 500);
                    else
                        currentPoint += 1;

                    // E.g. with 8 waypoints a random 437 gives 5, and sequential 7 + 1 = 8 wraps
                    // to 0.
                    currentPoint = currentPoint % Singlton<levelManager>.Instance.zombieWanderPoints.Length;
                    target = Singlton<levelManager>.Instance.zombieWanderPoints[currentPoint];
                }
                else
                {
                    SetDestination(target.transform.position);
                }
            }catch(System.Exception) { }
        }

        while (currentState == NpcStates.CheckPoint)
        {
            // On arrival ChangeState usually returns to Wonder, and its StopAllCoroutines ends
            // this coroutine.
            if (Vector3.Distance(transform.position, checkPoint) <= 5)
            {
                isLisendSound = false;
                ChangeState();
            }
            else
                SetDestination(checkPoint);
            yield return new WaitForSeconds(3);
        }
        yield return null;
    }

    public void HearedSound(Vector3 pos)
    {
        // Shots are ignored while the player is in view or attack range, during the cooldown, or
        // beyond listenSoundDistance.
        if (canListenSound && ! isPlayerInViewRange && !isPlayerInAttackRange && Vector3.Distance(transform.position, pos) <= listenSoundDistance)
        {
            isLisendSound = true;
            canListenSound = false;
            ChangeState();
            print("lesten");
            checkPoint = pos;
            Invoke("ListenSoundAgian", 5f);
        }
    }    

    private void ListenSoundAgian()
    {
        canListenSound = true;
    }

    void Update()
    {
        // In Chase the agent heads for the claimed resource's position, refreshed every frame.
        if (!isDie && currentState == NpcStates.Chase && resource!=null)
            SetDestination(resource.transform.position);
    }

    void LateUpdate()
    {
        if (isDie) return;

        if (currentState == NpcStates.Attack)
        {
            var pos = Singlton<levelManager>.Instance.player.transform.position;
            transform.LookAt(new Vector3(pos.x, transform.position.y, pos.z));
        }
        else
        {
            if (currentState == NpcStates.Chase)
            {
                // In Chase the body faces the claimed resource.
                var pos = resource.transform.position;
                transform.LookAt(new Vector3(pos.x, transform.position.y, pos.z));
            }

            // A stopped agent shows no walk or run, so the zombie idles at waypoints or when
            // blocked.
            if (nav.velocity.magnitude <= 0)
            {
                anim.SetBool("isWalk", false);
                anim.SetBool("isRun", false);
            }
            else
            {
                anim.SetBool("isWalk", walkAnimation);
                anim.SetBool("isRun", runAnimation);
            }
        }
    }

    void OnDisable()
    {
        Unregiser();
    }

    void Unregiser()
    {
        // Guarded because the level manager instance may already be gone when this object is
        // disabled.
        if (Singlton<levelManager>.Instance != null)
        {
            Singlton<levelManager>.Instance.FireShoot -= HearedSound;
            Singlton<levelManager>.Instance.Stop -= stop;
        }
    }

    public void TakeDamage(int damage,Vector3 point)
    {
        health -= damage;
        // Turning the blood object off and on restarts it at the hit point.
        Singlton<levelManager>.Instance.blood.SetActive(false);
        Singlton<levelManager>.Instance.blood.transform.position = point;
        Singlton<levelManager>.Instance.blood.SetActive(true);
        
        if (health <= 0)
        {
           
            sfxAudio.clip = Singlton<levelManager>.Instance.zDie;
            sfxAudio.Play();
            isDie = true;
            anim.SetBool("isWalk", false);
            anim.SetBool("isRun", false);
            anim.SetBool("isAttack1", false);
            anim.SetBool("isAttack2", false);
            anim.SetBool("isAttack3", false);
            anim.SetBool("isAttack4", false);
            // Disabling the agent stops all pathing, and SetDestination does nothing from then on.
            nav.enabled = false;
            anim.SetTrigger("deathShoot");
            ReturnResource();
            // The Rigidbody goes on the animated child with rotation frozen; the body collider is
            // swapped for the child's box collider.
            rb = anim.gameObject.AddComponent<Rigidbody>();
            GetComponent<CapsuleCollider>().enabled = false;
            GetComponentInChildren<BoxCollider>().enabled = true;
            rb.constraints = RigidbodyConstraints.FreezeRotation;
            Singlton<levelManager>.Instance.ZombieKilled();
            anim.SetTrigger("deathShoot");
            // The body stays in the scene for 60 seconds before removal.
            Destroy(gameObject, 60);
            Unregiser();
        }
        else
            anim.SetTrigger("hurt");
    }

    public void Attack()
    {
        // After game over, the attack bools are cleared and no damage is applied.
        if (Singlton<levelManager>.Instance.isGameOver)
        {
            anim.SetBool("isWalk", false);
            anim.SetBool("isRun", false);
            anim.SetBool("isAttack1", false);
            anim.SetBool("isAttack2", false);
            anim.SetBool("isAttack3", false);
            anim.SetBool("isAttack4", false);
            return;
        }

        sfxAudio.clip = Singlton<levelManager>.Instance.zAttack;
        sfxAudio.Play();

        // Applies the damage value set in Start to the player.
        Singlton<levelManager>.Instance.player.GetComponent<FPSPlayer>().ApplyDamage(damage, null, false);
    }


    private void ReturnResource()
    {
        if (resource != null)
        {
            // The claimed resource goes back to the level manager so another zombie can claim it.
            Singlton<levelManager>.Instance.ReciveResource(resource);
            resource = null;
        }
    }

    public  void stop(Vector3 p)
    {
        // Handler for the level manager's Stop event; it freezes animation and pathing.
        anim.enabled = false;
        nav.enabled = false;
    }

    private void GetResource()
    {
        if (resource == null)
        {
            // With nothing to claim, the state is evaluated again and cannot be Attack or Chase.
            if (Singlton<levelManager>.Instance.HasResorce())
                resource = Singlton<levelManager>.Instance.GetResorce();
            else
                ChangeState();
            
        }
    }
}
