/*
 * Drives the screen shown after a generated level is won. Start records where three menu elements
 * sit and moves them off screen. On OnLevelCompleted the camera pivot tweens to a fixed point,
 * then the first element slides back, and at 30% of that slide the other two start theirs. Buttons
 * route through SendMessage: ContinueOrRestart chooses between loading the menu and resetting the
 * level, and PlayAgain writes a freshly generated level to disk before sending LoadWithFade with
 * 5.
 */
using System.IO;
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using lvl_puzzle_generator;

public class GenerationAfterWinSystem : MonoBehaviour
{
    public Transform cameraPivot;
    public Transform cubePivot;
    public RectTransform[] winMenuElements;
    public Text continueText, scoreText;
    public AnimationCurve animationCurve;
    public AnimationCurve continueAnimationCurve, otherAnimationCurve;
    public float tweenTime;
    public float animationTime;

    /// <summary>
    /// False until SetRestartText runs; decides which message ContinueOrRestart sends.
    /// </summary>
    private bool restartButton;
    Vector3[] infoBarPositions;
    Vector3[] startingPositions;

    void Start()
    {
        SetWinMenuPositions();
        scoreText.text = PlayerPrefs.GetString("EndlessModeLocalScoreString");
        PlayerPrefs.SetInt("LoadsFromGeneration", 1);
    }

    public void ContinueOrRestart()
    {
        if (!restartButton)
            SendMessage("LoadMenu");
        else
            SendMessage("ResetLevel");
    }

    public void PlayAgain()
    {
        int size = PlayerPrefs.GetInt("GeneratedLevelSize");
        // PlayerPrefs.GetInt returns 0 for a missing key, which converts to false here and gives a
        // size of 0 above.
        bool innerPiece = System.Convert.ToBoolean(PlayerPrefs.GetInt("GeneratedLevelInner"));
        lvl_puzzle_generator.Level newLevel = new lvl_puzzle_generator.Level(size);
        if (innerPiece)
            newLevel.GenerateWithInnerPiece();
        else
            newLevel.Generate();

        string pathSave = Application.persistentDataPath + "/version_" + IntroSystem.VERSION + "_level_generated_save.json";
        if (File.Exists(pathSave))
            File.Delete(pathSave);

        string pathScore = Application.persistentDataPath + "/version_" + IntroSystem.VERSION + "_level_generated_score.json";
        if (File.Exists(pathScore))
            File.Delete(pathScore);

        PlayerPrefs.SetString("IsActiveLevelGenerated", "true");
        string path = Application.persistentDataPath + "/version_" + IntroSystem.VERSION + "_level_generated.json";
        // The level file path, like the save and score paths above, embeds IntroSystem.VERSION, so
        // each version reads its own files; the file is written before the load message is sent.
        File.WriteAllText(path, newLevel.ToJson());

        SendMessage("LoadWithFade", 5);
    }

    void SetPoints(int points)
    {
        scoreText.text = "POINTS: " + points;
    }

    void SetRestartText()
    {
        continueText.text = ScriptLocalization.PLAY_AGAIN;
        restartButton = true;
    }

    private void SetWinMenuPositions()
    {
        // Records each element's layout position first, because the coroutines later slide them
        // back to exactly these points; winMenuElements needs at least three entries for the
        // shifts below.
        startingPositions = new Vector3[winMenuElements.Length];
        for (int i = 0; i < winMenuElements.Length; i++)
        {
            startingPositions[i] = winMenuElements[i].position;
        }

        // Element 0 starts a full screen height below its place, element 1 a screen width to the
        // left and element 2 a screen width to the right.
        winMenuElements[0].position -= new Vector3(0, Screen.currentResolution.height);
        winMenuElements[1].position -= new Vector3(Screen.currentResolution.width, 0);
        winMenuElements[2].position += new Vector3(Screen.currentResolution.width, 0);
    }

    void OnLevelCompleted()
    {
        MoveCameraLower();
    }

    void MoveCameraLower()
    {
        // Fixed local target for the camera pivot; the rest of the win sequence only starts once
        // this move finishes.
        StartCoroutine(MoveSequence(new Vector3(17, -1.75f, 0)));
    }

    IEnumerator MoveSequence(Vector3 endVector)
    {
        //---Get scale values for animation
        float startTime = Time.time;
        Vector3 startVector = cameraPivot.localPosition;
        float t = 0;
        // Two clocks run side by side: the curve uses elapsed time through DeltaTime, while the
        // loop ends when accumulated deltaTime reaches tweenTime; the line after the loop snaps to
        // the exact end. With tweenTime 2, the curve is sampled at 0.5 after 1 s.
        while (t < 1)
        {
            Vector3 tweenValues = Curve(DeltaTime(startTime, tweenTime), startVector, endVector);
            cameraPivot.localPosition = tweenValues;

            yield return null;
            t += Time.deltaTime / tweenTime;
        }
        cameraPivot.localPosition = endVector;

        StartCoroutine(ContinueMoveSequence());
    }

    IEnumerator ContinueMoveSequence()
    {
        //---Get scale values for animation
        float startTime = Time.time;
        Vector3 startVector = winMenuElements[0].position;
        Vector3 targetVector = startingPositions[0];

        bool isOtherCoroutinesCalled = false;
        float t = 0;
        while (t < 1)
        {
            Vector3 tweenValue = Curve(DeltaTime(startTime, animationTime), startVector, targetVector, continueAnimationCurve);
            winMenuElements[0].position = tweenValue;

            // The flag makes the other two slides start only once, on the first frame at or past
            // 30% of this slide, e.g. 0.3 s into a 1 s animationTime.
            if (t >= 0.3f && !isOtherCoroutinesCalled)
            {
                StartCoroutine(ScoreMoveSequence());
                StartCoroutine(ShareMoveSequence());
                isOtherCoroutinesCalled = true;
            }

            yield return null;
            t += Time.deltaTime / animationTime;
        }
        winMenuElements[0].position = targetVector;

    }

    IEnumerator ScoreMoveSequence()
    {
        //---Get scale values for animation
        float startTime = Time.time;
        Vector3 startVector = winMenuElements[1].position;
        Vector3 targetVector = startingPositions[1];

        float t = 0;
        while (t < 1)
        {
            Vector3 tweenValue = Curve(DeltaTime(startTime, animationTime), startVector, targetVector, otherAnimationCurve);
            winMenuElements[1].position = tweenValue;
            yield return null;
            t += Time.deltaTime / animationTime;
        }
        winMenuElements[1].position = targetVector;
    }

    IEnumerator ShareMoveSequence()
    {
        //---Get scale values for animation
        float startTime = Time.time;
        Vector3 startVector = winMenuElements[2].position;
        Vector3 targetVector = startingPositions[2];

        float t = 0;
        while (t < 1)
        {
            Vector3 tweenValue = Curve(DeltaTime(startTime, animationTime), startVector, targetVector, otherAnimationCurve);
            winMenuElements[2].position = tweenValue;
            yield return null;
            t += Time.deltaTime / animationTime;
        }
        winMenuElements[2].position = targetVector;
    }

    //---Get time
    private float DeltaTime(float startTime, float tweenTime)
    {
        float localTweenTime = Time.time - startTime;
        // Clamps to 1 once the time is used up; a tweenTime of 0 returns 1 at once because 0 < 0
        // is false.
        if (localTweenTime < tweenTime)
            return localTweenTime / tweenTime;
        else
            return 1f;
    }

    //---Get tween value
    private Vector3 Curve(float delta, Vector3 startVector, Vector3 endVector)
    {
        return (endVector - startVector) * animationCurve.Evaluate(delta) + startVector;
    }

    private Vector3 Curve(float delta, Vector3 startVector, Vector3 endVector, AnimationCurve customAnimationCurve)
    {
        return (endVector - startVector) * customAnimationCurve.Evaluate(delta) + startVector;
    }

    private float Curve(float delta, float startVector, float endVector)
    {
        return (endVector - startVector) * animationCurve.Evaluate(delta) + startVector;
    }
}
