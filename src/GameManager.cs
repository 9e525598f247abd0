using UnityEngine;

// The ad settings: the scene's values, then those of the version document (CheckLatestVersion).
public class GameManager : Singlton<GameManager>
{
    public bool isGoogleAds;
    public string AppId;
    public string BannId;
    public string InterStiId;
    public string RewId;
}
