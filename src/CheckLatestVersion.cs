/*
 * Keeps one persistent object that downloads a text document, pulls out the block between the
 * "_gm" and "_gm_" markers, and reads the '|'-separated record whose text contains gameName. The
 * record's fields set the ad IDs and flag on GameManager.Instance and a version number. If that
 * version is above Application.version, the object's first child is shown; otherwise the object
 * destroys itself. With no connection or no marked block, the download is retried every 10
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class CheckLatestVersion : MonoBehaviour
{
    private float version;
    public bool GoogleAds;
    public string AppId;
    public string BannId;
    public string InterStiId;
    public string RewId;

    public string gameName="BottleShoot";
    public string url = string.Empty;
    public string webText = string.Empty;
    // Use this for initialization
    private void Awake()
    {
        // Persists across scene loads so the retrying download and any shown child outlive the
        // first scene.
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        if(Application.loadedLevel==0)
        {
            CheckLatestVersion[] otherChecks = FindObjectsOfType<CheckLatestVersion>();
            // Starts at 1, so element 0 of the found array is kept and every other copy is
            // destroyed.
            for (int i = 1; i < otherChecks.Length; i++)
            {
                Destroy(otherChecks[i].gameObject);
            }
        }
        url = "https://docs.example/document/d/VERSION_DOCUMENT_ID/edit?usp=sharing";
        StartCoroutine(GetTextFromWebsite());
    }
    public IEnumerator GetTextFromWebsite()
    {

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWW webRequest = new WWW(url);
            yield return webRequest;
            webText = webRequest.text;
            // "_gm_" also contains "_gm", so i is the distance from the first "_gm" to "_gm_". For
            // "_gmX|_gm_" that is 5 - 0 = 5.
            int i = (webText.IndexOf("_gm_")) - (webText.IndexOf("_gm"));
            if (i < 3)
            {
                // No document between the markers: try again, as with no connection.
                yield return new WaitForSeconds(10f);
                StartCoroutine(GetTextFromWebsite());
                yield break;
            }


            // Skips the three marker characters and stops before "_gm_". In the same example,
            // Substring(3, 2) gives "X|".
            string webData = webText.Substring(webText.IndexOf("_gm") + 3, i - 3);
            webData = webData.Trim();
            webText = string.Empty;

            // Data Spliting
            string[] lines = webData.Split('|');

            // The piece after the last '|' is never read, so each record must end with '|'.
            for (int j = 0; j < lines.Length - 1; j++)
            {
                Debug.Log(lines[j]);

                if (lines[j].Contains(gameName))
                {
                    string[] values = lines[j].Split(',');
                    // Expects at least seven comma-separated fields: name, version, yes/no, then
                    // the app, banner, interstitial and rewarded IDs. A later matching line
                    // overwrites an earlier one.
                    version = float.Parse(values[1], CultureInfo.InvariantCulture);
                    if(values[2] == "yes")
                    {
                        GoogleAds = true;
                    }
                    else
                    {
                        GoogleAds = false;
                    }
                    AppId = values[3];
                    BannId = values[4];
                    InterStiId = values[5];
                    RewId = values[6];
                    
                }
            }
            if (GoogleAds)
            {
                GameManager.Instance.RewId = RewId;
                GameManager.Instance.AppId = AppId;
                GameManager.Instance.BannId = BannId;
                GameManager.Instance.InterStiId = InterStiId;
            }
            GameManager.Instance.isGoogleAds = GoogleAds;
            // Both sides are parsed as invariant-culture floats, so "1.3" against an app version
            // of "1.2" shows the child.
            if (version > float.Parse(Application.version, CultureInfo.InvariantCulture))
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                
                Destroy(gameObject);
            }
        }
        else
        {
            yield return new WaitForSeconds(10f);
            // Each retry is a new coroutine, and this one then ends.
            StartCoroutine(GetTextFromWebsite());
        }




    }
    public void Click()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.privador.bottle.hit.and.shoot.free.games");
        Destroy(gameObject);
    }
}
