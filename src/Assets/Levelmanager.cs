/*
 * Runs one level of a zombie shooter. It spawns a companion character and waves of zombies, drains
 * the companion's health over time, and handles rewarded videos, pause, game over, level
 * completion and weapon selection. Each wave runs in the CreateZombie coroutine, which starts a
 * worker thread to find the wander point farthest from the player, skipping points already used.
 * The coroutine waits frame by frame until that thread ends, then reads the result from the shared
 * field longDistanceNode. Game over and level clear both raise Stop, and the number of Stop
 * subscribers is used when sizing the next wave.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class levelManager : Singlton<levelManager>
{

    public delegate void GenralPositionEvents(Vector3 pos);

    public event GenralPositionEvents FireShoot;
    public event GenralPositionEvents Stop;


    /// <summary>
    /// Raises FireShoot only when a handler is attached, because invoking a null event would throw.
    /// </summary>
    public void CallFireShotEvent(Vector3 pos)
    {
        if(FireShoot!=null)
        {
            FireShoot(pos);
        }
    }

    public void CallStopEvent(Vector3 pos)
    {
        if(Stop!=null)
        {
            Stop(pos);
        }
    }




    /// <summary>
    /// With 100 health and the default of 50, the companion drops from 100 to 50 to 0 over two
    /// ticks, and the second tick calls GameOver(0).
    /// </summary>
    public float healthDecreseRatePerSec = 50;
    /// <summary>
    /// Valid values are 2 to 8. This indexes weaponOrder directly and WeaponImages with an offset
    /// of 2.
    /// </summary>
    public int WeaponNumber = 2;
    int totalKilledZombies = 0;
    int TotalNumberOfZombies = 0;
    /// <summary>
    /// Written by LongestDistance on the worker thread and read by the coroutine only after that
    /// thread has finished.
    /// </summary>
    int longDistanceNode = 0;

    public float zombieCreateYPos = 11.5f;
    public GameObject charactorForFind;
    GameObject charactor;
    Thread DistanceThread;
    List<int> lastNode;
    /// <summary>
    /// Wander positions are cached here so the worker thread reads plain vectors instead of
    /// Transforms, which Unity allows only on the main thread.
    /// </summary>
    List<Vector3> positions;
    Vector3 PCPos;
    float charactorHealth = 100;
    float lvlStartTime;

    public GameObject charactorSpawnPointParent;
    public GameObject[] zombies;
    public GameObject[] zombieWanderPoints;
    public GameObject[] stacPoints;
    public Image playerHealth;
    public Image memberHealth;
    public Image weaponImage;

    public Sprite[] WeaponImages;
    public GameObject[] videoButtons;
    public GameObject player;
    public PlayerWeapons playerWeapons;
    public GameObject blood;

    // INT TO DETECT VIDEO NUMBER : 0 --> more player health : 1 --> more member health : otherwise --> more ammo
    int rewVideoNumber = 3;
    public int maxZombies;

    /// <summary>
    /// A pool of spawn-point objects, lent out by GetResorce and returned by ReciveResource.
    /// </summary>
    public Stack<GameObject> NpcResource;

    public bool isGameOver = false;

    public GameObject ammoShow;
    public GameObject ammoBuletLeft;

    public GameObject GameOverPanel;
    public GameObject LevelCompletePanel;
    public GameObject MissionFail;
    public GameObject[] stars;
    public GameObject okButtonInMissionPanel;

    public bool choseRandom = false;

    public AudioClip zAttack;
    public AudioClip[] znormal;
    public AudioClip zDie;

    bool isRewardVideoBtnShowing = true;
    // Use this for initialization
    void Start()
    {
        lastNode = new List<int>();
        PlayerPrefs.SetInt("gamePlayed", PlayerPrefs.GetInt("gamePlayed") + 1);

        // intitalizing the resort stack
        NpcResource = new Stack<GameObject>();
        // finding random gameobject in the charactor portal list for Charactor
        Vector3 pos = charactorSpawnPointParent.transform.GetChild(UnityEngine.Random.Range(0, charactorSpawnPointParent.transform.childCount)).position;
        // instatntiating Charactor
        charactor = Instantiate(charactorForFind, new Vector3(pos.x, zombieCreateYPos, pos.z), Quaternion.identity);
        // initializing stack with spawing points
        for (int i = 0; i < stacPoints.Length; i++)
        {
            NpcResource.Push(stacPoints[i]);
        }
        positions = new List<Vector3>();
        for (int i = 0; i < zombieWanderPoints.Length; i++)
        {
            positions.Add(zombieWanderPoints[i].transform.position);
        }
        // The first tick runs after 2 seconds, then one runs every second.
        InvokeRepeating("DecreseCahrHealth", 2, 1);
        createZombie();

        lvlStartTime = Time.time;

        InvokeRepeating("Unload", 1, 15);
        // After 3 seconds time is frozen. Invoke and WaitForSeconds use scaled time, so the call
        // at 10 seconds and later ticks wait until ResumeBtnClick restores timeScale.
        Invoke("PauseBtnClick", 3);
        Invoke("createZombie", 10);
    }


    void Unload()
    {
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    // Update is called once per frame
    void Update()
    {
        // Button visibility changes only when ad readiness changes. The field starts true, so the
        // buttons are hidden on the first frame with no video ready.
        if(AdManager.instence.IsRewardedVideoReady != isRewardVideoBtnShowing)
        {
            isRewardVideoBtnShowing = AdManager.instence.IsRewardedVideoReady;
            for(int i = 0; i < videoButtons.Length ; i++)
            {
                videoButtons[i].SetActive(isRewardVideoBtnShowing);
            }
        }
        if(AdManager.instence.CanGiveReward)
        {
            // The flag is cleared before granting, so each reward flag is paid out once.
            AdManager.instence.CanGiveReward = false;
            GiveReward();
        }
    }

    public void PlayRewardedVideo(int i)
    {
        rewVideoNumber = i;
        AdManager.instence.ShowRewardedVideo();
    }

    void GiveReward()
    {
        if(rewVideoNumber == 0)
        {
            player.GetComponent<FPSPlayer>().HealPlayer(50, false);    
        }
        else if(rewVideoNumber == 1)
        {
            charactorHealth += 30;
        }
        else
        {
            // Weapons 2 to 7 get 50 extra ammo. Weapon 8, which shows no ammo UI, adds the ammo to
            // weapon 2 instead.
            if (WeaponNumber < 8 && WeaponNumber > 1)
            {
                playerWeapons.weaponOrder[WeaponNumber].GetComponent<WeaponBehavior>().ammo = playerWeapons.weaponOrder[WeaponNumber].GetComponent<WeaponBehavior>().ammo + 50;
            }

            else
            {
                playerWeapons.weaponOrder[2].GetComponent<WeaponBehavior>().ammo = playerWeapons.weaponOrder[2].GetComponent<WeaponBehavior>().ammo + 50;
            }
        }
    }
    void createZombie()
    {
        StartCoroutine(CreateZombie());
    }

    /// <summary>
    /// Returns null when the pool is empty.
    /// </summary>
    public GameObject GetResorce()
    {
        if (HasResorce())
        {
            return NpcResource.Pop();
        }
        return null;
    }

    public bool HasResorce()
    {
        if (NpcResource.Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Null objects are ignored, but duplicates are pushed again.
    /// </summary>
    public void ReciveResource(GameObject go)
    {
        if (go != null)
        {
            NpcResource.Push(go);
        }
    }
    #region for callillng

    public void ZombieKilled()
    {
        totalKilledZombies++;
        // A new wave starts on every second kill.
        if (totalKilledZombies % 2 == 0)
        {
            StartCoroutine(CreateZombie());
        }

    }

    public IEnumerator CreateZombie()
    {
        ClearList();
        // The used-point list is cleared at the start of the wave and again 5 seconds later, so
        // later waves can reuse points.
        Invoke("ClearList", 5);
        int zombie = 1;
        yield return new WaitForSeconds(2);
        try
        {
            // Live zombies are counted as Stop subscribers. With maxZombies 12 and 4 subscribers,
            // 8 spawn. If Stop has no subscribers it is null, the call throws, and 10 are spawned
            // instead.
            zombie = maxZombies - Stop.GetInvocationList().Length;
        }
        catch (Exception)
        {
            zombie = 10;
        }
        if(zombie > 0)
        {
        for (int i = 0; i < zombie; i++)
        {
            // Stops once used points reach the point count minus 3. With 10 points, at most 7
            // spawn before the next clear.
            if (lastNode.Count >= zombieWanderPoints.Length - 3)
            {
                break;
            }
            // for getting charactor position
            PCPos = player.transform.position;
            // calculation maximum distance used node
            DistanceThread = new Thread(LongestDistance);
            // The distance search runs off the main thread while the coroutine yields each frame
            // until it finishes.
            DistanceThread.Start();
            while (DistanceThread.IsAlive)
            {
                yield return new WaitForEndOfFrame();
            }
            // instantiting
            Vector3 pos = zombieWanderPoints[longDistanceNode].transform.position;
            Instantiate(zombies[UnityEngine.Random.Range(0, zombies.Length)], new Vector3(pos.x, zombieCreateYPos, pos.z), Quaternion.identity);
            // Recording the node makes the next search skip it.
            lastNode.Add(longDistanceNode);

        }

        }
    }

    void ClearList()
    {
        lastNode.Clear();
    }
    public void LongestDistance()
    {
        // If every point is already used, or no distance exceeds 0, index 0 is returned.
        float maxDist = 0;
        int farthest = 0;
        for (int i = 0; i < zombieWanderPoints.Length; i++)
        {
            if (!lastNode.Contains(i))
            {
                float distance = Vector3.Distance(positions[i], PCPos);
                if (maxDist < distance)
                {
                    maxDist = distance;
                    farthest = i;
                }
            }
        }
        longDistanceNode = farthest;
    }
    #endregion


    public void DecreseCahrHealth()
    {
        charactorHealth = charactorHealth - healthDecreseRatePerSec;
        if (charactorHealth <= 0)
        {
            GameOver(0);
        }
        else if (memberHealth != null)
        {
            // Health uses a 0 to 100 scale, so it is divided by 100 and clamped. Health raised
            // above 100 by a reward still shows a full bar.
            memberHealth.fillAmount = Mathf.Clamp(charactorHealth / 100, 0f, 1f);
        }
    }

    /// <summary>
    /// Only i equal to 0 shows the mission-failed panel. Every call raises Stop and shows the
    /// game-over panel 2 seconds later.
    /// </summary>
    public void GameOver(int i)
    {
        if(i == 0)
        {
            MissionFail.SetActive(true);
        }
        CallStopEvent(Vector3.zero);
        Invoke("showGameOver", 2);
    }

    void showGameOver()
    {
        GameOverPanel.SetActive(true);
    }

    public void PauseBtnClick()
    {
        okButtonInMissionPanel.SetActive(true);
        Time.timeScale = 0;
    }

    public void ResumeBtnClick()
    {
        Time.timeScale = 1;
    }

    public void HomeButtonClick()
    {
        Time.timeScale = 1;
        // timeScale is reset before loading so the next scene does not start frozen.
        AdManager.instence.ShowInterstitial();
        SceneManager.LoadScene(0);
    }

    public void RestartBtnClick()
    {
        Time.timeScale = 1;
        AdManager.instence.ShowInterstitial();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void ClearLevel()
    {
        CallStopEvent(Vector3.zero);
        StartCoroutine(ShowLevelComplete());
    }
    IEnumerator ShowLevelComplete()
    {
        int star = 1;
        // Elapsed level time picks the rating. For example, 45 seconds gives 3 stars, 90 seconds
        // gives 2, and 150 seconds gives 1.
        float time = Time.time - lvlStartTime;
        if (time <= 60f)
        {
           star = 3;
        }
        else if (time <= 120f)
        {
            star = 2;
        }
        else
            star = 1;

        // The key is offset by two build indices, so build index 3 saves as lvlStar1.
        PlayerPrefs.SetInt("lvlStar" + (SceneManager.GetActiveScene().buildIndex - 2), star);

        LevelCompletePanel.SetActive(true);
        // Two or three stars reveal stars[0] upward, one every 1.2 seconds. One star activates
        // only stars[1].
        if(star > 1)
        {
            for (int i = 0; i < star; i++)
            {
                stars[i].SetActive(true);
                yield return new WaitForSeconds(1.2f);
            }
        }
        else
        {
            stars[1].SetActive(true);
            yield return null;
        }
    }

    public void LeftButtonClick()
    {
        // Cycles upward from 2 to 8 and wraps back to 2.
        WeaponNumber++;
        if (WeaponNumber > 8)
        {
            WeaponNumber = 2;
        }
        ChangeImage();
    }

    public void RightButtonClick()
    {
        // Cycles downward and wraps from 2 to 8.
        WeaponNumber--;
        if (WeaponNumber < 2)
        {
            WeaponNumber = 8;
        }
        ChangeImage();
    }

    public void ChangeImage()
    {
        // WeaponImages needs seven sprites for weapons 2 to 8. The ammo UI is hidden for weapon 8.
        weaponImage.sprite = WeaponImages[WeaponNumber - 2];
        playerWeapons.SelectWeaponLocal(WeaponNumber);
        ammoShow.SetActive(WeaponNumber != 8);
        ammoBuletLeft.SetActive(WeaponNumber != 8);
    }
}
