using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh engine in the example's scene 0 and drives it with the example's commands.
public abstract class Play
{
    protected StringWriter log = new StringWriter();

    protected Play()
    {
        System.Console.SetOut(log);
        Host.Start();
    }

    protected static void Do(params string[] lines) => lines.ToList().ForEach(Host.Run);

    protected static bool Shown(string name) => Host.Find(name) != null;

    protected static int Scene => SceneManager.GetActiveScene().buildIndex;

    protected int Count(string text) => Regex.Matches(log.ToString(), Regex.Escape(text)).Count;

    protected static levelManager Level => Singlton<levelManager>.Instance;

    protected static Zombie[] Zombies => UnityEngine.Object.FindObjectsOfType<Zombie>();

    protected static FPSPlayer Player => UnityEngine.Object.FindObjectOfType<FPSPlayer>();

    protected static bool Bool(Zombie z, string name) => z.GetComponentInChildren<Animator>().GetBool(name);

    protected static bool Attacking(Zombie z) => Enumerable.Range(1, 4).Any(i => Bool(z, "isAttack" + i));

    // Level 1 started from the home screen, its zombies out and its first pause over.
    protected static void StartLevel(bool resume = true)
    {
        Do("click PlayButton", "wait 5.1", "click PlayButton", "wait 1.1");
        if (resume)
        {
            Do("wait 3", "click OkButton");
        }
    }
}

public class MenuTests : Play
{
    [Fact]
    public void HomePlayShowsAnInterstitialAndOpensTheLevelSelection()
    {
        Do("click PlayButton");
        Assert.Equal(1, Scene);
        Assert.Equal(1, Count("ad shown: interstitial-id"));
    }

    [Theory]
    [InlineData("BottleShoot,2.0,yes,app,banner,ca-inter,rew|", true, "ad shown: ca-inter")]
    [InlineData("BottleShoot,1.0,no,app,banner,inter,rew|", false, "ad shown")]
    [InlineData("OtherGame,2.0,yes,app,banner,inter,rew|", false, "ad shown")]
    public void VersionDocumentSetsAdsAndOffersTheUpdate(string line, bool newer, string ad)
    {
        StartServing(new[] { "<p>_gm " + line + " _gm_</p>" });
        Assert.Equal(newer, Shown("UpdatePanel"));
        Do("click UpdateButton", "click PlayButton");
        Assert.Equal(newer ? 1 : 0, Count("open https://play.google.com/"));
        Assert.False(Shown("CheckLatestVersion"));
        Assert.Equal(newer ? 1 : 0, Count(ad));
    }

    [Fact]
    public void VersionDocumentNotReadIsReadAgainLater()
    {
        StartServing(new[] { "<p>not ready</p>", "<p>_gm BottleShoot,1.0,yes,app,banner,later-inter,rew| _gm_</p>" }, "wait 10.1");
        Assert.False(Shown("CheckLatestVersion"));
        Do("click PlayButton");
        Assert.Equal(1, Count("ad shown: later-inter"));
    }

    // The game starts with its version document served on this machine, one page a request, while the commands run.
    static void StartServing(string[] pages, params string[] lines)
    {
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:47811/");
        server.Start();
        Task.Run(() => pages.ToList().ForEach(page =>
        {
            HttpListenerContext context = server.GetContext();
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(page));
            context.Response.Close();
        }));
        System.Environment.SetEnvironmentVariable("WWW_BASE_URL", "http://127.0.0.1:47811");
        Host.Start();
        Do(lines);
        System.Environment.SetEnvironmentVariable("WWW_BASE_URL", null);
        server.Stop();
    }

    [Fact]
    public void IntroVideoEndsOnItsOwnAndIsSkippedOnceALevelWasStarted()
    {
        Do("click PlayButton", "wait 4.9");
        Assert.False(Shown("SkipButton"));
        Assert.False(Shown("SelectionScreen"));
        Do("wait 0.2");
        Assert.True(Shown("SelectionScreen"));
        Do("click PlayButton", "wait 1.1", "shoot Family 1", "wait 2.1", "click HomeButton", "click PlayButton");
        Assert.True(Shown("SkipButton"));
        Do("click SkipButton");
        Assert.True(Shown("SelectionScreen"));
        Assert.False(Shown("VideoPlayer"));
    }

    [Fact]
    public void CarouselMovesHeldAtItsEndsEasesThenSnapsAndShowsStars()
    {
        PlayerPrefs.SetInt("lvlStar1", 2);
        Do("click PlayButton", "wait 5.1");
        Transform levels = Host.Find("Levels").transform;
        Assert.True(Host.Find("Level2").transform.GetChild(5).GetChild(0).gameObject.activeSelf);
        Assert.False(Host.Find("Level2").transform.GetChild(6).GetChild(0).gameObject.activeSelf);
        Do("click LeftButton", "click LeftButton", "click LeftButton", "wait 1");
        Assert.InRange(levels.localPosition.x, -299.9f, 0f);
        Do("wait 1.1");
        Assert.Equal(-300f, levels.localPosition.x);
        Assert.Equal(1f, levels.GetChild(2).localScale.x);
        Assert.Equal(0.6f, levels.GetChild(0).localScale.x);
        Do("click RightButton", "click RightButton", "click RightButton", "wait 2.1");
        Assert.Equal(300f, levels.localPosition.x);
        Assert.Equal(1f, levels.GetChild(0).localScale.x);
    }

    [Fact]
    public void PlayLoadsTheActiveLevelAndBackGoesHome()
    {
        Do("click PlayButton", "wait 5.1", "click LeftButton", "click BackButton");
        Assert.Equal(0, Scene);
        Assert.Equal(3, Count("ad shown"));
        Do("click PlayButton", "wait 5.1", "click LeftButton", "click PlayButton");
        Assert.True(Shown("LoadingBar"));
        Do("wait 1.1");
        Assert.Equal(3, Scene);
        Assert.Equal(5, Count("ad shown"));
        Assert.Equal(1, PlayerPrefs.GetInt("isVideoPlayed"));
    }
}

public class LevelTests : Play
{
    [Fact]
    public void LevelStartCountsAPlaySpawnsFamilyAndZombiesAndPauses()
    {
        StartLevel(false);
        Assert.Equal(1, PlayerPrefs.GetInt("gamePlayed"));
        Vector3 family = Host.Find("Family").transform.position;
        Assert.Contains(Enumerable.Range(0, 3).Select(i => Level.charactorSpawnPointParent.transform.GetChild(i).position), p => p.x == family.x && p.z == family.z);
        Assert.Empty(Zombies);
        Do("wait 2.8");
        Assert.Equal(new[] { 7, 6, 5, 4, 3 }, Zombies.Select(z => Level.zombieWanderPoints.ToList().FindIndex(w => w.transform.position.x == z.transform.position.x && w.transform.position.z == z.transform.position.z)));
        Assert.False(Shown("OkButton"));
        Do("wait 0.3");
        Assert.True(Shown("OkButton"));
        Assert.Equal(0, Time.timeScale);
        float paused = Time.time;
        Do("wait 5", "click OkButton", "wait 1");
        Assert.InRange(Time.time - paused, 0.95f, 1.05f);
        Assert.False(Shown("OkButton"));
    }

    [Fact]
    public void FamilyHealthDrainsAndAtZeroTheMissionFails()
    {
        StartLevel();
        Do("wait 10");
        Assert.InRange(Level.memberHealth.fillAmount, 0.85f, 0.89f);
        Do("wait 87");
        Assert.False(Shown("MissionFail"));
        Do("wait 1.5");
        Assert.True(Shown("MissionFail"));
        Assert.All(Zombies, z => Assert.False(z.GetComponentInChildren<Animator>().enabled));
        Assert.False(Shown("GameOverPanel"));
        Do("wait 2");
        Assert.True(Shown("GameOverPanel"));
    }

    [Fact]
    public void WeaponButtonsCycleAndWrapBothWays()
    {
        StartLevel();
        Do("click WeaponRight");
        Assert.Equal("Weapon8", Level.weaponImage.sprite.name);
        Assert.Equal(new[] { "Weapon8" }, Level.playerWeapons.weaponOrder.Where(w => w.activeSelf).Select(w => w.name));
        Assert.False(Shown("AmmoShow") || Shown("AmmoLeft"));
        Do("click WeaponLeft", "click WeaponLeft");
        Assert.Equal("Weapon3", Level.weaponImage.sprite.name);
        Assert.True(Level.playerWeapons.weaponOrder[3].activeSelf && Shown("AmmoShow") && Shown("AmmoLeft"));
    }

    [Fact]
    public void RewardedVideosGiveHealthFamilyHealthAndAmmoWhileReady()
    {
        StartLevel();
        Do("event Model Attack", "event Model Attack", "event Model Attack", "event Model Attack", "event Model Attack", "event Model Attack");
        Do("click VideoHealth", "wait 0.1");
        Assert.Equal(90, Player.hitPoints);
        Do("click VideoHealth", "wait 0.1");
        Assert.Equal(100, Player.hitPoints);
        float member = Level.memberHealth.fillAmount;
        Do("click VideoMember", "wait 1");
        Assert.True(Level.memberHealth.fillAmount > member);
        Do("click WeaponLeft", "click VideoAmmo", "wait 0.1", "click WeaponRight", "click WeaponRight", "click VideoAmmo", "wait 0.1");
        Assert.Equal(new[] { 30, 30, 80, 80 }, Level.playerWeapons.weaponOrder.Take(4).Select(w => w.GetComponent<WeaponBehavior>().ammo));
        Assert.Equal(5, Count("ad shown: rewarded-id"));
        GameManager.Instance.isGoogleAds = false;
        Do("wait 0.1");
        Assert.False(Shown("VideoHealth") || Shown("VideoMember") || Shown("VideoAmmo"));
    }

    [Fact]
    public void PauseResumeHomeAndRestart()
    {
        StartLevel();
        Do("click PauseButton", "wait 1");
        Assert.Equal(0, Time.timeScale);
        Do("click OkButton");
        Assert.Equal(1, Time.timeScale);
        Do("shoot Family 1", "wait 2.1", "click PauseButton", "click RestartButton");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(2, Scene);
        Assert.False(Shown("GameOverPanel"));
        Do("wait 3.1", "click OkButton", "shoot Family 1", "wait 2.1", "click HomeButton");
        Assert.Equal(0, Scene);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(4, Count("ad shown"));
    }

    [Fact]
    public void ReachingTheFamilyClearsTheLevelWithStarsShownOneByOne()
    {
        StartLevel();
        Do("wait 52", "enter Family", "wait 0.1");
        Assert.Equal(3, PlayerPrefs.GetInt("lvlStar0"));
        Assert.Equal(new[] { true, false, false }, Level.stars.Select(s => s.activeSelf));
        Do("wait 1.2");
        Assert.Equal(new[] { true, true, false }, Level.stars.Select(s => s.activeSelf));
        Do("wait 1.2");
        Assert.True(Level.stars[2].activeSelf);
        Do("click HomeButton", "click PlayButton", "click SkipButton", "wait 0.1");
        Assert.All(Enumerable.Range(4, 3), k => Assert.True(Host.Find("Level1").transform.GetChild(k).GetChild(0).gameObject.activeSelf));
    }

    [Theory]
    [InlineData(62, 0, 2)]
    [InlineData(122, 1, 1)]
    public void StarsGoByTheTimeTheLevelTook(int seconds, int videos, int stars)
    {
        StartLevel();
        Do(Enumerable.Repeat("click VideoMember", videos).ToArray());
        Do("wait " + (seconds - 3), "enter Family", "wait 4");
        Assert.Equal(stars, PlayerPrefs.GetInt("lvlStar0"));
        Assert.Equal(stars == 1 ? new[] { false, true, false } : Enumerable.Range(0, 3).Select(i => i < stars).ToArray(), Level.stars.Select(s => s.activeSelf));
    }
}

public class ZombieTests : Play
{
    [Fact]
    public void ZombiesWanderHearShotsChaseAndAttack()
    {
        StartLevel();
        Do("shoot HitterZombie 1");
        Assert.Equal(3, Count("lesten"));
        Zombie far = Zombies[0];
        Vector3 wander = Level.zombieWanderPoints[0].transform.position;
        float before = Vector3.Distance(far.transform.position, wander);
        Zombie near = Zombies[4];
        float closest = 99;
        for (int i = 0; i < 50; i++)
        {
            Do("wait 1");
            closest = Mathf.Clamp(Vector3.Distance(near.transform.position, Vector3.zero), 0, closest);
        }
        Assert.True(Vector3.Distance(far.transform.position, wander) < before - 10);
        Assert.True(closest < 5 && Vector3.Distance(near.transform.position, Vector3.zero) > closest + 5);
        Zombie z = Zombies[0];
        Do("enter " + Number(z, "ZombieChase"), "wait 1");
        Assert.True(Bool(z, "isRun"));
        Assert.Equal(2, Level.NpcResource.Count);
        Do("enter " + Number(z, "ZombieAttack"), "wait 0.1");
        Assert.True(Attacking(z));
        Do("exit " + Number(z, "ZombieAttack"), "exit " + Number(z, "ZombieChase"), "wait 2.5");
        Assert.False(Attacking(z) || Bool(z, "isRun"));
        Assert.True(Bool(z, "isWalk"));
    }

    [Fact]
    public void WithNoFreeStackPointZombiesWanderInsteadOfChaseOrAttack()
    {
        StartLevel();
        foreach (Zombie z in Zombies.Take(3))
        {
            Do("enter " + Number(z, "ZombieChase"));
        }
        Zombie last = Zombies[3];
        Do("enter " + Number(last, "ZombieChase"), "enter " + Number(last, "ZombieAttack"), "wait 0.1");
        Assert.False(Attacking(last) || Bool(last, "isRun"));
        Assert.Empty(Level.NpcResource);
    }

    [Fact]
    public void ShotsHurtKillAndBringMoreZombies()
    {
        StartLevel();
        Zombie z = Zombies[0];
        int health = z.health;
        Do("shoot " + Number(z, "Zombie") + " 10");
        Assert.Equal(health - 10, z.health);
        Do("enter " + Number(z, "ZombieChase"), "shoot " + Number(z, "Model") + " 10");
        Assert.Equal(health - 30, z.health);
        Do("shoot " + Number(z, "Model") + " 100", "wait 0.1");
        Assert.True(Bool(z, "deathShoot"));
        Assert.False(z.GetComponent<CapsuleCollider>().enabled);
        Assert.NotNull(z.transform.GetChild(2).GetComponent<Rigidbody>());
        Assert.Equal(3, Level.NpcResource.Count);
        Do("shoot " + Number(Zombies[1], "Zombie") + " 100", "wait 2.5");
        Assert.Equal(4, Zombies.Count(alive => !Bool(alive, "deathShoot")));
        Do("shoot HitterZombie 10");
        Assert.False(Host.Find("HitterZombie").GetComponent<Animator>().GetBool("Die"));
        Do("shoot HitterZombie 10");
        Assert.True(Host.Find("HitterZombie").GetComponent<Animator>().GetBool("Die"));
        Do("shoot Family 1");
        Assert.True(Shown("MissionFail"));
    }

    [Fact]
    public void AttacksHurtThePlayerUntilTheGameIsOver()
    {
        StartLevel();
        Zombie z = Zombies[0];
        Do("enter " + Number(z, "ZombieChase"), "enter " + Number(z, "ZombieAttack"), "event " + Number(z, "Model") + " Attack", "wait 0.1");
        Assert.Equal(90, Player.hitPoints);
        Assert.Equal(0.9f, Level.playerHealth.fillAmount);
        for (int i = 0; i < 9; i++)
        {
            Do("event " + Number(z, "Model") + " Attack");
        }
        Assert.Equal(0, Player.hitPoints);
        Assert.True(Level.isGameOver);
        Assert.False(Shown("MissionFail"));
        Do("wait 2.1", "event " + Number(z, "Model") + " Attack");
        Assert.True(Shown("GameOverPanel"));
        Assert.False(Attacking(z));
    }

    // The number in look of a zombie's part.
    static string Number(Zombie z, string part)
    {
        Transform t = part == "Zombie" ? z.transform : Enumerable.Range(0, 3).Select(z.transform.GetChild).First(c => c.name == part);
        int n = 0;
        while (Host.Find(n.ToString()) != t.gameObject)
        {
            n++;
        }
        return n.ToString();
    }
}
