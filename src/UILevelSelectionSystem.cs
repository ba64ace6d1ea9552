/*
 * Drives the level-selection map. On Start it restores the scroll offset and rebuilds each level's
 * completed faces, connecting lines and unlocks from a JSON file kept per version. It then applies
 * the result that the level just played handed back through PlayerPrefs, and writes the merged
 * state back to the file. A newly finished level is animated in a chain while scrolling is
 * disabled: the map scrolls to it, its faces fill, lines grow to the levels it unlocks and their
 * borders fill. Other components on the same GameObject are reached through SendMessage, and
 * LoadLevel packs the chosen level into PlayerPrefs before a scene load.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UILevelSelectionSystem: MonoBehaviour
{
    /// <summary>
    /// Content RectTransform whose local y is the scroll offset. It is saved to and restored from
    /// PlayerPrefs and tweened by MoveSequence.
    /// </summary>
    public RectTransform levelSelectionView;
    public ScrollRect scrollRect;
    /// <summary>
    /// Easing used by Curve; it maps the elapsed 0..1 fraction to the share of the distance
    /// travelled.
    /// </summary>
    public AnimationCurve animationCurve;

    //Line
    public GameObject uiLinePrefab;
    /// <summary>
    /// Parent whose children each carry a UILevelSelectComponent; every loop over it assumes that
    /// component is present.
    /// </summary>
    public Transform levels;
    /// <summary>
    /// Parent that receives every instantiated line prefab.
    /// </summary>
    public Transform lines;

    //Utility
    public UILevelSelectComponent finalLevel;
    /// <summary>
    /// SetEndlessStates reads indexes 0 to 3: an unlocked level at 0 or 1 gates the first endless
    /// node, and one at 2 or 3 gates the second.
    /// </summary>
    public UILevelSelectComponent[] endlessUnlockLevels;
    public UIEndlessUnlockComponent[] endlessUnlockComponents;

    //Timers
    [Header("Timers")]
    public float tweenTime;
    /// <summary>
    /// Seconds per face fill in both face sequences. tweenTime drives scrolling, outline colour
    /// shifts and border fills, and lineTime drives each growing line.
    /// </summary>
    public float levelUnlockTime;
    public float lineTime;
    public float circleTime;

    //Colors
    [Header("Difficulty Colors")]
    public Color[] faceColors;

    /// <summary>
    /// Built in Start and includes IntroSystem.VERSION, so each version keeps its own save file.
    /// </summary>
    private string saveFilePath;
    /// <summary>
    /// Counts the levels found complete while loading plus the one just finished; 50 or more
    /// unlocks the final level.
    /// </summary>
    private int completedLevelCount = 0;

    void Start()
    {
        saveFilePath = Application.persistentDataPath + "/version_" + IntroSystem.VERSION + "_level_selection.json";

        // Both flags are reset to 0 whenever this screen starts.
        PlayerPrefs.SetInt("StartsFromIntro", 0);
        PlayerPrefs.SetInt("LoadsFromGeneration", 0);

        // Must run before any painting, because the face sequences use faceColors[0..2] as each
        // face's target colour.
        SetGameColors();
        levelSelectionView.localPosition = LoadViewPosition();

        // With no save file yet, every level keeps its inspector state; SaveFinishedFaces below
        // creates the file.
        if (File.Exists(saveFilePath))
        {
            LoadFinishedFaces();
        }

        // Already unlocked levels get the unlock colour and a full border, so CircleSequence,
        // which only fills borders at 0, leaves them alone.
        foreach (Transform item in levels)
        {
            UILevelSelectComponent tempComponent = item.GetComponent<UILevelSelectComponent>();
            if (tempComponent.levelUnlocked)
            {
                PaintUnlockColors(tempComponent);
                tempComponent.cubeBorder.fillAmount = 1;
            }
        }

        // Runs after loading so the level just played overrides its stored faces, and before
        // saving so that result reaches the file.
        SetUnlockedFaces();
        SaveFinishedFaces();
        SetEndlessStates();

        // Example: 49 completed levels in the file plus one finished now gives 50. The ending
        // panel shows only the first time, because RollEndingCredits defaults to 1 and is then set
        // to 0.
        if (completedLevelCount >= 50)
        {
            if (PlayerPrefs.GetInt("RollEndingCredits", 1) == 1)
            {
                SendMessage("EnableEndingPanel");
                PlayerPrefs.SetInt("RollEndingCredits", 0);
            }
            UnlockLastLevel();
        }
    }

    void SetGameColors()
    {
        GameColor[] tempGameColors = ColorSystem.instance.gameColors;
        faceColors[0] = tempGameColors[0].color;
        faceColors[1] = tempGameColors[1].color;
        faceColors[2] = tempGameColors[2].color;
    }

    void SetEndlessStates()
    {
        // With EndlessUnlocked at 0 both nodes are checked, at 1 only the second, and at 2 or more
        // neither.
        if (PlayerPrefs.GetInt("EndlessUnlocked", 0) == 0)
        {
            if (endlessUnlockLevels[0].levelUnlocked || endlessUnlockLevels[1].levelUnlocked)
            {
                endlessUnlockComponents[0].ActivateEndlessNode();
            }
        }
        if (PlayerPrefs.GetInt("EndlessUnlocked", 0) <= 1)
        {
            if (endlessUnlockLevels[2].levelUnlocked || endlessUnlockLevels[3].levelUnlocked)
            {
                endlessUnlockComponents[1].ActivateEndlessNode();
            }
        }
    }

    //Call this from the buttons on the scroll
    public void LoadLevel(UILevelSelectComponent levelComponent)
    {
        bool isLevelCompleted = IsLevelCompleted(levelComponent);

        // Packs the level id (its object name), its file name and a completed-before flag written
        // as "True" or "False" into one JSON string for the next scene.
        JSONNode tempNode = JSON.Parse("{ }");
        tempNode["ActiveLevelId"] = levelComponent.transform.name;
        tempNode["ActiveLevelFile"] = levelComponent.fileName;
        tempNode["ActiveLevelIsCompletedBefore"] = string.Empty + isLevelCompleted;
        PlayerPrefs.SetString("SceneDataFromLevelSelection", tempNode.ToJSON(0));

        // Saved before leaving so that Start restores the same scroll offset on return.
        SaveCurrentViewPosition();

        if (!isLevelCompleted)
        {
            // The object name must parse as a short; otherwise short.Parse throws before any scene
            // load is requested.
            SendMessage("OnLevelStart", short.Parse(levelComponent.transform.name));
        }
        // The file named here loads with argument 3, and all other files with 1.
        if(levelComponent.fileName.Equals("level_0_01.json"))
        {
            SendMessage("LoadWithFade", 3);
        }
        else
        {
            SendMessage("LoadWithFade", 1);
        }
    }

    //Sets size and colors of unlocked ones' faces from previous play
    //Forces them to play animation to make filling effect
    void SetUnlockedFaces()
    {
        // The key is deleted once read, so the animations below play only on the first return
        // after a level, not on later visits.
        if (PlayerPrefs.HasKey("SceneDataFromLevel"))
        {
            string jsonString = PlayerPrefs.GetString("SceneDataFromLevel");
            PlayerPrefs.DeleteKey("SceneDataFromLevel");
            JSONNode root = JSON.Parse(jsonString);

            // FinishedLevelId must match a child name under levels, because a null from FindChild
            // makes the next line throw.
            Transform finishedLevel = levels.FindChild(root["FinishedLevelId"].Value);
            UILevelSelectComponent tempLevelComponent = finishedLevel.GetComponent<UILevelSelectComponent>();

            tempLevelComponent.finishedFaces[0] = root["FinishedLevelFace0"].AsBool;
            tempLevelComponent.finishedFaces[1] = root["FinishedLevelFace1"].AsBool;
            tempLevelComponent.finishedFaces[2] = root["FinishedLevelFace2"].AsBool;

            PaintCompletedFaces(tempLevelComponent);

            if (IsLevelCompleted(tempLevelComponent))
            {
                // The scroll, the face fill with its line and circle chain, and the colour shifts
                // run as parallel coroutines.
                CalculateMoveVector(tempLevelComponent);
                StartCoroutine(FaceColorSequence(tempLevelComponent));

                // The levelUnlocked check runs before UnlockNextLevels below, so only targets
                // newly opened by this completion get the colour shift. Inner levels also tint
                // their inner border.
                foreach (UILevelSelectComponent item in tempLevelComponent.levelsToUnlock)
                {
                    if(!item.levelUnlocked)
                    {
                        if(item.innerLevel)
                        {
                            StartCoroutine(ColorShiftSequence(item.cubeOutline, item.numberBorder, item.innerBorder));
                        }
                        else
                        {
                            StartCoroutine(ColorShiftSequence(item.cubeOutline, item.numberBorder));
                        }
                    }
                }

                UnlockNextLevels(tempLevelComponent);
                completedLevelCount++;
            }
            else
            {
                // A partial result only animates its faces, with no lines, unlocks or change to
                // the count.
                StartCoroutine(NotFullFaceColorSequence(tempLevelComponent));
            }

            // Both receivers get the count including the level just finished.
            SendMessage("SendClassicScore", completedLevelCount);
            SendMessage("ShowRateUs", completedLevelCount);

            if(IsLevelCompleted(tempLevelComponent))
            {
                SendMessage("OnLevelComplete", tempLevelComponent.id);
            }
        }
    }

    //Fill since last play
    void LoadFinishedFaces()
    {
        // The file maps each level id to an array of face flags, in the order SaveFinishedFaces
        // writes them.
        string jsonString = File.ReadAllText(saveFilePath);
        JSONNode root = JSON.Parse(jsonString);

        foreach (Transform item in levels)
        {
            UILevelSelectComponent tempComponent = item.GetComponent<UILevelSelectComponent>();

            for (int i = 0; i < tempComponent.finishedFaces.Length; i++)
            {
                tempComponent.finishedFaces[i] = root[tempComponent.id.ToString()][i].AsBool;
            }

            PaintCompletedFaces(tempComponent);

            // Completed levels get full lines at once rather than the animated LineSequence, and
            // they open their targets.
            if (IsLevelCompleted(tempComponent))
            {
                InstantiateLines(tempComponent);
                UnlockNextLevels(tempComponent);
                completedLevelCount++;
            }
        }
    }

    //Saves finished faces
    void SaveFinishedFaces()
    {
        JSONNode root = JSON.Parse("{ }");

        foreach (Transform item in levels)
        {
            UILevelSelectComponent tempComponent = item.GetComponent<UILevelSelectComponent>();

            for (int i = 0; i < tempComponent.finishedFaces.Length; i++)
            {
                // Each flag is stored as the text of bool.ToString, such as "True", which AsBool
                // reads back on load.
                root[tempComponent.id.ToString()][i] = string.Empty + tempComponent.finishedFaces[i];
            }
        }

        //Write the JSON to file
        File.WriteAllText(saveFilePath, root.ToJSON(0));
    }

    //Some utility methods

    //Checks if level is completed
    bool IsLevelCompleted(UILevelSelectComponent levelComponent)
    {
        // An empty finishedFaces array returns true, so a level with no faces counts as complete.
        foreach(bool item in levelComponent.finishedFaces)
        {
            if(!item)
            {
                return false;
            }
        }
        return true;
    }

    //Attaches to unlock colors to level
    void PaintUnlockColors(UILevelSelectComponent levelComponent)
    {
        // faceColors[4] is the unlock colour and also the target of both ColorShiftSequence
        // overloads.
        levelComponent.cubeOutline.color = faceColors[4];
        levelComponent.numberBorder.color = faceColors[4];
        if(levelComponent.innerLevel)
        {
            levelComponent.innerBorder.color = faceColors[4];
        }
    }

    // Sets the faces of the complete face
    void PaintCompletedFaces(UILevelSelectComponent levelComponent)
    {
        // levelFaces must have at least as many entries as finishedFaces, or the index throws.
        for (int i = 0; i < levelComponent.finishedFaces.Length; i++)
        {
            levelComponent.levelFaces[i].SetActive(levelComponent.finishedFaces[i]);
        }
    }

    //Unlocks the next level
    void UnlockNextLevels(UILevelSelectComponent levelComponent)
    {
        foreach (UILevelSelectComponent item in levelComponent.levelsToUnlock)
        {
            item.EnableLevel();
        }
    }

    //Instantiate lines
    void InstantiateLines(UILevelSelectComponent levelComponent)
    {
        foreach (UILevelSelectComponent item in levelComponent.levelsToUnlock)
        {
            // Drawn instantly between the same endpoints that LineSequence animates: the level's
            // position and the target's number border.
            GameObject line = Instantiate(uiLinePrefab, lines);
            UILineComponent tempLineComponent = line.GetComponent<UILineComponent>();
            tempLineComponent.DrawUILine(levelComponent.transform.position, item.numberBorder.transform.position);
        }
    }

    //Saves current position
    void SaveCurrentViewPosition()
    {
        // Only y is stored; LoadViewPosition restores it with x and z at 0.
        PlayerPrefs.SetFloat("LastUIPosition", levelSelectionView.localPosition.y);
    }

    //Loads to last position
    Vector3 LoadViewPosition()
    {
        return new Vector3(0, PlayerPrefs.GetFloat("LastUIPosition", 0), 0);
    }

    //Calculates the end position of the scroll for enforced scrolling
    void CalculateMoveVector(UILevelSelectComponent levelComponent)
    {
        Vector3 endVector = levelSelectionView.localPosition;
        // Example: a level at local y -2000 gives a target of -2350, which is inside the range, so
        // the map scrolls. A level at -5000 gives 650, which is outside, so the view stays put.
        float offset = -4350f - levelComponent.transform.localPosition.y;
        endVector.y = offset;

        if(endVector.y > -8340f && endVector.y < 0)
        {
            StartCoroutine(MoveSequence(endVector));
        }
    }

    //Last level
    void UnlockLastLevel()
    {
        finalLevel.EnableLevel();
        // Moves the top anchor of the scroll view to 40% of its parent's height.
        scrollRect.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.4f);
        StartCoroutine(ColorShiftSequence(finalLevel.cubeOutline, finalLevel.numberBorder));
    }

    //Sequences of the transitions

    //This enables the smooth movement of the scroll after the faces are full and the user cannot scroll
    IEnumerator MoveSequence(Vector3 endVector)
    {
        float startTime = Time.time;
        Vector3 startVector = levelSelectionView.localPosition;

        // The loop counts frames with t, but the position comes from DeltaTime, which measures
        // real time since start. The last frame may stop short, so the final assignment snaps to
        // the end.
        for (float t = 0; t < 1.0f; t += Time.deltaTime / tweenTime)
        {
            // The Vector3 arguments go through the Vector2 overload of Curve, so the result
            // carries only x and y.
            Vector3 tweenValues = Curve(DeltaTime(startTime, tweenTime), startVector, endVector);
            levelSelectionView.localPosition = tweenValues;
            yield return null;
        }
        levelSelectionView.localPosition = endVector;
    }

    IEnumerator ColorShiftSequence(Image cubeOutline, Image numberBorder)
    {
        Color tempColor;
        Color startColor = cubeOutline.color;
        Color targetColor = faceColors[4];
        // t grows by each frame's share of tweenTime and stops below 1, so the target colour is
        // set after the loop.
        for (float t = 0; t < 1.0f; t += Time.deltaTime / tweenTime)
        {
            tempColor = Color.Lerp(startColor, targetColor, t);
            cubeOutline.color = tempColor;
            numberBorder.color = tempColor;
            yield return null;
        }
        cubeOutline.color = targetColor;
        numberBorder.color = targetColor;
    }

    /// <summary>
    /// Works like the two-image overload and also tints the inner border.
    /// </summary>
    IEnumerator ColorShiftSequence(Image cubeOutline, Image numberBorder, Image innerBorder)
    {
        Color tempColor;
        Color startColor = cubeOutline.color;
        Color targetColor = faceColors[4];
        for (float t = 0; t < 1.0f; t += Time.deltaTime / tweenTime)
        {
            tempColor = Color.Lerp(startColor, targetColor, t);
            cubeOutline.color = tempColor;
            numberBorder.color = tempColor;
            innerBorder.color = tempColor;
            yield return null;
        }
        cubeOutline.color = targetColor;
        numberBorder.color = targetColor;
        innerBorder.color = targetColor;
    }

    IEnumerator NotFullFaceColorSequence(UILevelSelectComponent levelComponent)
    {
        Color tempColor = faceColors[5];
        Color startColor = tempColor;

        // Scrolling stays off until the fills end and is re-enabled at the bottom.
        scrollRect.enabled = false;

        // Every face starts at faceColors[5]. Each finished face then fills in turn, 0, 1, 2, each
        // over levelUnlockTime.
        foreach (GameObject item in levelComponent.levelFaces)
        {
            item.GetComponent<Image>().color = faceColors[5];
        }

        if (levelComponent.finishedFaces[0])
        {
            Color targetColor = faceColors[0];
            for (float t = 0; t < 1.0f; t += Time.deltaTime / levelUnlockTime)
            {
                tempColor = Color.Lerp(startColor, targetColor, t);
                levelComponent.levelFaces[0].GetComponent<Image>().color = tempColor;
                yield return null;
            }
            levelComponent.levelFaces[0].GetComponent<Image>().color = targetColor;
        }
        if (levelComponent.finishedFaces[1])
        {
            Color targetColor = faceColors[1];
            for (float t = 0; t < 1.0f; t += Time.deltaTime / levelUnlockTime)
            {
                tempColor = Color.Lerp(startColor, targetColor, t);
                levelComponent.levelFaces[1].GetComponent<Image>().color = tempColor;
                yield return null;
            }
            levelComponent.levelFaces[1].GetComponent<Image>().color = targetColor;
        }
        if (levelComponent.finishedFaces[2])
        {
            Color targetColor = faceColors[2];
            for (float t = 0; t < 1.0f; t += Time.deltaTime / levelUnlockTime)
            {
                tempColor = Color.Lerp(startColor, targetColor, t);
                levelComponent.levelFaces[2].GetComponent<Image>().color = tempColor;
                yield return null;
            }
            levelComponent.levelFaces[2].GetComponent<Image>().color = targetColor;
        }
        scrollRect.enabled = true;
    }

    /// <summary>
    /// Uses the same face fill as NotFullFaceColorSequence, but scrolling returns only at the end
    /// of LineSequence.
    /// </summary>
    IEnumerator FaceColorSequence(UILevelSelectComponent levelComponent)
    {
        Color tempColor = faceColors[5];
        Color startColor = tempColor;

        scrollRect.enabled = false;

        foreach (GameObject item in levelComponent.levelFaces)
        {
            item.GetComponent<Image>().color = faceColors[5];
        }

        if (levelComponent.finishedFaces[0])
        {
            Color targetColor = faceColors[0];
            for (float t = 0; t < 1.0f; t += Time.deltaTime / levelUnlockTime)
            {
                tempColor = Color.Lerp(startColor, targetColor, t);
                levelComponent.levelFaces[0].GetComponent<Image>().color = tempColor;
                yield return null;
            }
            levelComponent.levelFaces[0].GetComponent<Image>().color = targetColor;
        }

        if (levelComponent.finishedFaces[1])
        {
            Color targetColor = faceColors[1];
            for (float t = 0; t < 1.0f; t += Time.deltaTime / levelUnlockTime)
            {
                tempColor = Color.Lerp(startColor, targetColor, t);
                levelComponent.levelFaces[1].GetComponent<Image>().color = tempColor;
                yield return null;
            }
            levelComponent.levelFaces[1].GetComponent<Image>().color = targetColor;
        }

        if (levelComponent.finishedFaces[2])
        {
            Color targetColor = faceColors[2];
            for (float t = 0; t < 1.0f; t += Time.deltaTime / levelUnlockTime)
            {
                tempColor = Color.Lerp(startColor, targetColor, t);
                levelComponent.levelFaces[2].GetComponent<Image>().color = tempColor;
                yield return null;
            }
            levelComponent.levelFaces[2].GetComponent<Image>().color = targetColor;
        }

        StartCoroutine(LineSequence(levelComponent));
    }

    IEnumerator LineSequence(UILevelSelectComponent levelComponent)
    {
        if (levelComponent.finishedFaces[0] && levelComponent.finishedFaces[0] && levelComponent.finishedFaces[0])
        {
            Vector3 startVector = levelComponent.transform.position;

            // Lines grow one after another, each over lineTime. A target's border fill starts when
            // its line arrives and runs alongside the next line.
            foreach (UILevelSelectComponent targetLevelComponent in levelComponent.levelsToUnlock)
            {
                GameObject line = Instantiate(uiLinePrefab, lines);
                UILineComponent lineComponent = line.GetComponent<UILineComponent>();
                Vector3 targetVector = targetLevelComponent.numberBorder.transform.position;

                for (float t = 0; t < 1.0f; t += Time.deltaTime / lineTime)
                {
                    Vector3 tempVector = Vector3.Lerp(startVector, targetVector, t);
                    lineComponent.DrawUILine(startVector, tempVector);
                    yield return null;
                }
                lineComponent.DrawUILine(startVector, targetVector);
                StartCoroutine(CircleSequence(targetLevelComponent));
            }
        }
        scrollRect.enabled = true;
    }

    IEnumerator CircleSequence(UILevelSelectComponent levelComponent)
    {
        // Borders already at 1, which Start sets for unlocked levels, are left unchanged.
        if (levelComponent.cubeBorder.fillAmount == 0)
        {
            Image cubeBorder = levelComponent.cubeBorder;
            for (float t = 0; t < 1.0f; t += Time.deltaTime / tweenTime)
            {
                float tempFloat = Mathf.Lerp(0, 1, t);
                cubeBorder.fillAmount = tempFloat;
                yield return null;
            }
            cubeBorder.fillAmount = 1;
        }
    }

    //utily methods for tweening

    float DeltaTime(float startTime, float tweenTime)
    {
        // Example: 0.25 s after start with tweenTime 0.5 it returns 0.5; from 0.5 s on it returns
        // 1.
        float runTime = Time.time - startTime;
        if (runTime < tweenTime)
        {
            return runTime / tweenTime;
        }
        return 1f;
    }

    //Curve for vector2
    Vector2 Curve(float delta, Vector2 startVector, Vector2 endVector)
    {
        // Example: start y -1000, end y -3000 and a curve value of 0.5 give -2000.
        return ((endVector - startVector) * animationCurve.Evaluate(delta)) + startVector;
    }

    //Also a curve for float
    float Curve(float delta, float startVector, float endVector)
    {
        // Float form of the same interpolation.
        return ((endVector - startVector) * animationCurve.Evaluate(delta)) + startVector;
    }
}
