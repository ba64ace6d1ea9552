/*
 * Runs the win screen for a completed level. Start records where each win-menu element rests,
 * moves element 0 down by a screen height, element 1 left and element 2 right by a screen width,
 * and puts the info text below its resting spot. OnLevelCompleted slides the camera pivot to a
 * fixed point, then brings element 0 back, and at 30% of that slide it starts elements 1 and 2.
 * All tweens read Time.time through DeltaTime and map it with an AnimationCurve. ContinueOrRestart
 * sends LoadMenu, or ResetLevel once SetRestartText has run.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class AfterWinSystem : MonoBehaviour
{
  public Transform cameraPivot;
  public Transform cubePivot;
  public RectTransform[] winMenuElements;
  public RectTransform shareReference;
  public RectTransform infoText;
  public Text continueText;
  public AnimationCurve animationCurve;
  public AnimationCurve continueAnimationCurve;
  public AnimationCurve otherAnimationCurve;
  public AnimationCurve infoAnimationCurve;
  [SerializeField] public float tweenTime;
  [SerializeField] public float animationTime;
  /// <summary>
  /// Stays false until SetRestartText sets it, and it picks which message ContinueOrRestart sends.
  /// </summary>
  private bool restartButton;
  
  /// <summary>
  /// Index 0 is the hidden spot below the bar and index 1 is its resting spot, both set in
  /// SetInfoBarValues.
  /// </summary>
  private Vector3[] infoBarPositions;

  /// <summary>
  /// Resting positions that the menu coroutines slide each element back to, one per winMenuElements
  /// entry.
  /// </summary>
  private Vector3[] startingPositions;

  private void Start()
  {
    // This must run before SetWinMenuPositions, so the share reference spot is what gets recorded
    // as element 2's resting position.
    winMenuElements[2].position = shareReference.position;
    
    SetWinMenuPositions();
    SetInfoBarValues();
    
    PlayerPrefs.SetInt("LoadsFromGeneration", 0);
  }

  private void PlayInfoAnimation(string iText)
  {
    SetInfoText(iText);
    
    // This halts every coroutine on this component, so each new message starts the slide again
    // from the hidden position.
    StopAllCoroutines();
    StartCoroutine(InfoMoveSequence(infoBarPositions[0], infoBarPositions[1]));
  }

  private void SetInfoBarValues()
  {
    infoBarPositions = new Vector3[2];

    var size = infoText.rect;
    
    // The hidden spot is 1.3 rect heights below the resting one, so a height of 40 puts it 52
    // units lower.
    infoBarPositions[0] = infoText.position - new Vector3(0, size.height )* 1.3f;
    infoBarPositions[1] = infoText.position;
    
    infoText.position = infoBarPositions[0];
  }

  private void SetInfoText(string newText)
  {
    infoText.GetComponent<Text>().text = newText;
  }
  
  private void ClearInfoText()
  {
    infoText.GetComponent<Text>().text = string.Empty;
  }
  
  public void ContinueOrRestart()
  {
    if(!restartButton)
      SendMessage("LoadMenu");
    else
      SendMessage("ResetLevel");
  }
  
  private void SetRestartText()
  {
    continueText.text = ScriptLocalization.RESTART;
    restartButton = true;
  }

  private void SetWinMenuPositions()
  {
    // The resting positions must be stored before the offsets below move the elements away.
    startingPositions = new Vector3[winMenuElements.Length];

    for (var i = 0; i < winMenuElements.Length; i++)
    {
      startingPositions[i] = winMenuElements[i].position;
    }

    // The offsets use the monitor resolution, so each element starts a full screen height or width
    // away from its resting spot.
    winMenuElements[0].position =
      winMenuElements[0].position - new Vector3(0, Screen.currentResolution.height);

    winMenuElements[1].position =
      winMenuElements[1].position - new Vector3(Screen.currentResolution.width, 0);

    winMenuElements[2].position =
      winMenuElements[2].position + new Vector3(Screen.currentResolution.width, 0);
  }

  private void OnLevelCompleted()
  {
    MoveCameraLower();
  }

  private void MoveCameraLower()
  {
    StartCoroutine(MoveSequence(new Vector3(17, -1.75f, 0)));
  }

  private IEnumerator InfoMoveSequence(Vector3 startVector, Vector3 targetVector)
  {
    float startTime = Time.time;

    var t = 0f;
    while (t < 1f)
    {
      var tweenValue = Curve(DeltaTime(startTime, animationTime), startVector, targetVector, infoAnimationCurve);
      infoText.position = tweenValue;
      yield return null;
      // The loop lasts about three seconds while the curve is driven over animationTime. When it
      // ends, the bar snaps back to startVector and its text is cleared.
      t += Time.deltaTime / 3;
    }
    infoText.position = startVector;
    ClearInfoText();
  }
  
  private IEnumerator MoveSequence(Vector3 endVector)
  {
    float startTime = Time.time;

    var startVector = cameraPivot.localPosition;
    var t = 0f;
    while (t < 1f)
    {
      var tweenValues = Curve(DeltaTime(startTime, tweenTime), startVector, endVector);
      cameraPivot.localPosition = tweenValues;
      yield return null;
      // t only decides when the loop ends. The curve input comes from elapsed Time.time, and both
      // span tweenTime.
      t += Time.deltaTime / this.tweenTime;
    }

    // Whatever the time is, we force it to end at the endValue.
    cameraPivot.localPosition = endVector;
    // The menu slides begin only after the camera has reached its target.
    StartCoroutine(ContinueMoveSequence());
  }

  private IEnumerator ContinueMoveSequence()
  {
    float startTime = Time.time;

    var startVector = winMenuElements[0].position;
    var targetVector = startingPositions[0];

    var isOtherCoroutinesCalled = false;
    
    var t = 0f;
    while (t < 1f)
    {
      var tweenValue = Curve(DeltaTime(startTime, animationTime), startVector, targetVector, continueAnimationCurve);
      winMenuElements[0].position = tweenValue;

      // The flag makes sure the score and share slides start just once, on the first frame where t
      // reaches 0.3.
      if (t >= 0.3f && !isOtherCoroutinesCalled)
      {
        StartCoroutine(ScoreMoveSequence());   
        StartCoroutine(ShareMoveSequence());   

        isOtherCoroutinesCalled = true;
      }

      yield return null;
      t += Time.deltaTime / this.animationTime;
    }

    winMenuElements[0].position = targetVector;
  }

  private IEnumerator ScoreMoveSequence()
  {
    float startTime = Time.time;

    var startVector = winMenuElements[1].position;
    var targetVector = startingPositions[1];

    var t = 0f;
    while (t < 1f)
    {
      var tweenValue = Curve(DeltaTime(startTime, animationTime), startVector, targetVector, otherAnimationCurve);
      winMenuElements[1].position = tweenValue;

      yield return null;
      t += Time.deltaTime / this.animationTime;
    }

    winMenuElements[1].position = targetVector;
  }

  private IEnumerator ShareMoveSequence()
  {
    float startTime = Time.time;

    var startVector = winMenuElements[2].position;
    var targetVector = startingPositions[2];

    var t = 0f;
    while (t < 1f)
    {
      var tweenValue = Curve(DeltaTime(startTime, animationTime), startVector, targetVector, otherAnimationCurve);
      winMenuElements[2].position = tweenValue;

      yield return null;
      t += Time.deltaTime / this.animationTime;
    }

    winMenuElements[2].position = targetVector;
  }

  private float DeltaTime(float startTime, float tweenTime)
  {
    // With startTime 10 and tweenTime 2, a Time.time of 11 gives 0.5 and 13 gives 1. A tweenTime
    // of 0 always gives 1.
    var r = Time.time - startTime;
    return r < tweenTime ? r / tweenTime : 1f;
  }

  private Vector3 Curve(float delta, Vector3 startVector, Vector3 endVector)
  {
    // The curve value scales the full offset, so going from (0,0,0) to (10,0,0) with a curve value
    // of 0.5 gives (5,0,0).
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
