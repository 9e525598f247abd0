/*
 * Level carousel. The arrow buttons change activeIndex, and Update eases the parent's position and
 * each child's scale toward their targets. SetValues snaps everything to the exact targets and
 * stops easing two seconds after the last click. Start also shows each level's earned stars, read
 * from PlayerPrefs. LevelSelection reads activeIndex to pick the scene to load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Slider : MonoBehaviour {


    public GameObject sliderParent;
    public float diffreanceBtweenTwoItems;
    public float activeScale;
    public float inActiveScale;
    public int totalItems;
    public float firstIndexPositionX;
    public float LastIndexPositionX;
    public float centerPosX;
    public float sliderPosY;
    public float sliderPosZ;

    public Button Left;
    public Button Right;

    public int activeIndex;
    public float animationSpeed;
    bool startanimation = true;
    // Use this for initialization
    void Start() {
        // The first snap comes after two seconds of easing.
        Invoke("SetValues", 2);

        Left.GetComponent<Button>().onClick.AddListener(()=>LeftButtonClick());
        Right.GetComponent<Button>().onClick.AddListener(()=>RightButtonClick());

        // Overwrites any inspector value, so the clamps in the click handlers follow the real
        // child count.
        totalItems = sliderParent.transform.childCount;
        for (int i = 0; i < sliderParent.transform.childCount; i++)
        {
            // Star slots start at child index 4. With lvlStar0 equal to 2, children 4 and 5 of
            // item 0 get their first child activated.
            for(int j = 4; j< 4+ PlayerPrefs.GetInt("lvlStar" + i); j++)
            {
                sliderParent.transform.GetChild(i).GetChild(j).GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    private void Update()
    {
        if (startanimation)
        {
            // Target X is centerPosX minus (activeIndex − 1) times the spacing. With centerPosX 0,
            // spacing 300 and activeIndex 3, the target is −600. Lerping by speed × deltaTime
            // eases toward the target without ever exactly reaching it, which is why SetValues
            // snaps it.
            sliderParent.GetComponent<RectTransform>().localPosition = Vector3.Lerp(sliderParent.GetComponent<RectTransform>().localPosition, new Vector3(centerPosX - ((activeIndex - 1) * diffreanceBtweenTwoItems), sliderPosY, sliderPosZ), animationSpeed * Time.deltaTime);
            for (int i = 0; i < sliderParent.transform.childCount; i++)
            {
                if(activeIndex == i)
                {
                    sliderParent.transform.GetChild(i).GetComponent<RectTransform>().localScale = Vector3.Lerp(sliderParent.transform.GetChild(i).GetComponent<RectTransform>().localScale, Vector3.one * activeScale, animationSpeed * Time.deltaTime);
                }
                else
                {
                    sliderParent.transform.GetChild(i).GetComponent<RectTransform>().localScale = Vector3.Lerp(sliderParent.transform.GetChild(i).GetComponent<RectTransform>().localScale, Vector3.one * inActiveScale, animationSpeed * Time.deltaTime);
                }
            }
        }
    }

    void SetValues()
    {
        startanimation = false;
        sliderParent.GetComponent<RectTransform>().localPosition = new Vector3(centerPosX - ((activeIndex - 1) * diffreanceBtweenTwoItems), sliderPosY, sliderPosZ);
        for (int i = 0; i < sliderParent.transform.childCount; i++)
        {
            if (activeIndex == i)
            {
                sliderParent.transform.GetChild(i).GetComponent<RectTransform>().localScale = Vector3.one * activeScale;
            }
            else
            {
                sliderParent.transform.GetChild(i).GetComponent<RectTransform>().localScale = Vector3.one * inActiveScale;
            }
        }
    }
    public void LeftButtonClick()
    {
        // Each click restarts the two-second countdown to the snap.
        CancelInvoke("SetValues");
        Invoke("SetValues", 2);
        // Left moves to the next item and stops at the last one.
        activeIndex++;
        if(activeIndex == totalItems)
        {
            activeIndex = totalItems - 1;
        }
        startanimation = true;
    }

    public void RightButtonClick()
    {
        CancelInvoke("SetValues");
        Invoke("SetValues", 2);
        // Right moves to the previous item and stops at index 0.
        activeIndex--;
        if (activeIndex < 0)
        {
            activeIndex = 0;
        }
        startanimation = true;
    }

}
