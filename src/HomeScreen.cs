/*
 * Loads scene 1 from the play button after an interstitial ad and frees unused memory on start.
 */
using UnityEngine;
public class HomeScreen : MonoBehaviour
{
    public void PlayButtonClick()
    {
        if (AdManager.instence != null)
        {
            AdManager.instence.ShowInterstitial();
        }        
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
    private void Start()
    {
        Unload();
        // Frees memory once now and again after five seconds.
        Invoke("Unload", 5f);
    }
    private void Unload()
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
