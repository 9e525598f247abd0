/*
 * Plays an intro video and then shows a level selection screen. The skip button stays hidden while
 * the PlayerPrefs flag isVideoPlayed is 0, and LoadLevel sets that flag to 1. EndVideo runs when
 * the video reaches its end or when skip is pressed. Play and Back both hand a build index to
 * LoadLevel. LoadLevel holds the new scene back until loading reaches 0.9, shows an interstitial
 * at most once per component instance, and then lets the scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Video;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class LevelSelection : MonoBehaviour {

    public VideoPlayer videoPlayer;
    public GameObject SkipButton;
    public GameObject SelectionScreen;
    public Slider Slider;
    public GameObject playButton;
    public GameObject backButton;
    public GameObject Selection;
    public GameObject LoadingBar;
    public Image LoadingFill;
    public Sprite[] backBtns;
    public Sprite[] PlayBtns;
    public Sprite[] skipBtns;
    bool isShowAd = true;
	// Use this for initialization
	void OnEnable () {
        videoPlayer.loopPointReached += EndVideo ;
        if(PlayerPrefs.GetInt("isVideoPlayed") == 0)
        {
            SkipButton.SetActive(false);
        }
        else
        {
            // Random.Range with int bounds returns 0, 1 or 2, so each sprite array needs at least
            // three entries.
            SkipButton.GetComponent<Image>().sprite = skipBtns[UnityEngine.Random.Range(0, 3)];
            SkipButton.GetComponent<Button>().onClick.AddListener(()=>EndVideo(videoPlayer));
        }

    }

   public void OnDisable()
    {
        videoPlayer.loopPointReached -= EndVideo;
    }
    void Start()
    {
        playButton.GetComponent<Image>().sprite = PlayBtns[UnityEngine.Random.Range(0, 3)];
        backButton.GetComponent<Image>().sprite = backBtns[UnityEngine.Random.Range(0, 3)];
        videoPlayer.Play();
        Unload();
        // Frees memory at once and again five seconds later, while the video is playing.
        Invoke("Unload", 5);
    }
    
    void Unload()
    {
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    public void EndVideo(VideoPlayer vs)
    {
        SkipButton.SetActive(false);
       SelectionScreen.SetActive(true);
        videoPlayer.gameObject.SetActive(false);
        // Removes only the VideoPlayer component, after its GameObject has been deactivated.
        Destroy(videoPlayer);
    }


    public void PlayButtonClick()
    {
        playButton.SetActive(false);
        backButton.SetActive(false);
        Selection.SetActive(false);
        LoadingBar.SetActive(true);
        // Scene build indices are the slider index plus 2, so slider item 0 loads scene 2.
        StartCoroutine(LoadLevel(Slider.activeIndex + 2));
    }
    public void BackButtonClick()
    {
        playButton.SetActive(false);
        backButton.SetActive(false);
        AdManager.instence.ShowInterstitial();
        StartCoroutine(LoadLevel(0));
    }

    IEnumerator LoadLevel(int i)
    {
        // Only level loads wait a second first; going back to scene 0 starts immediately.
        if(i != 0)
        yield return new WaitForSeconds(1);

        AsyncOperation ac = SceneManager.LoadSceneAsync(i);
        // With activation held back, progress stops at 0.9 and isDone stays false, so the loop
        // below runs once per frame until activation is allowed.
        ac.allowSceneActivation = false;

        while (!ac.isDone)
        {
            if (ac.progress >= 0.9f)
            {
                if(isShowAd)
                {
                    AdManager.instence.ShowInterstitial();
                    isShowAd = false;
                }
                // The fill is only set here, so the bar jumps straight to about 0.9.
                LoadingFill.fillAmount = ac.progress;
                ac.allowSceneActivation = true;
                PlayerPrefs.SetInt("isVideoPlayed", 1);

            }
            yield return null;
        }
    }
 
	
	// Update is called once per frame
	void Update () {
		
	}
}
