/*
 * Rotates a camera pivot around the puzzle cube as the player drags, then snaps it to the nearest
 * right-angle orientation when the drag is released. A pointer press records the start point and
 * zooms out. Each frame of pressing turns the pivot by the pointer delta. Release computes a
 * snapped target, optionally turned a further 90 degrees for a short flick, and Update slerps to
 * it before asking CameraSystem to detect the shown face. After OnLevelOver the snap is replaced
 * by a free spin whose speed is driven by coroutines: it ramps up to a default spin, or a flick
 * launches a spin that decays and then ramps back up.
 */
using UnityEngine;
using System.Collections;

public class FreeRotationSystem : MonoBehaviour 
{
	public Transform cameraPivot;
	public Transform leftReference;
	public Transform rightReference;
	public Camera mainCamera;
	public CubemapFace currentFace;
	/// <summary>
	/// Degrees per pixel per second of pointer movement; Start divides it by the stored RefDif
	/// value and rounds it.
	/// </summary>
	public int rotationSensivity = 5000;
	public float accelerateSensivity = 0.2f;
	/// <summary>
	/// Seconds for rotationSpeed to ramp from 0 to 1, or to decay from 1 to 0, in the post-level
	/// spin coroutines.
	/// </summary>
	public float accelerateDecayTime = 3f;
	public float animationSpeed = 3f;
	public bool enableTweak = true;
	public bool enableFitAnimation = true;
	/// <summary>
	/// The extra 90-degree flick turn needs a press of at most this many seconds and a last-frame
	/// pointer delta between the min and max distances on the dominant axis.
	/// </summary>
	public float animationTweakTimeLimit = 0.1f;
	public float animationMinTweakDistance = 10f;
	public float animationMaxTweakDistance = 50f;
	/// <summary>
	/// Direction masks applied to the pointer delta in OnPressing; the Lock and Unlock methods
	/// change them.
	/// </summary>
	public bool goLeft = true;
	public bool goRight = true;
	public bool goUp = true;
	public bool goDown  = true;
	public bool zoomInAtStart;
	
	/// <summary>
	/// Euler rotation per second used at full speed for the post-level spin.
	/// </summary>
	private Vector3 defaultRotate = new Vector3(20,40,0);
	public bool isLock;
	private bool isPaused;
	private bool isMouseLock;
	private bool isLevelOver;
	private bool pressed;
	private bool buttonTrigger;
	/// <summary>
	/// Snap progress, starting at 1 on release and counting down; the snap runs while it is 0 or
	/// more.
	/// </summary>
	private float localTime;
	private Vector2 previousMouse;
	/// <summary>
	/// Pointer delta of the last pressing frame after direction masking; OnUp reads it to detect a
	/// flick.
	/// </summary>
	private Vector2 defMouse;
	private float pressingTime;
	private CameraSystem cameraSystem;
	private Quaternion startQ;
	private Quaternion targetQ;
	/// <summary>
	/// Ensures DetectFace runs once after each snap.
	/// </summary>
	private bool detectLock;
	private float accelerateStartTime;
	private Vector3 afterWinRotate;
	/// <summary>
	/// Unmasked pointer movement summed during a press after the level is over; it becomes the
	/// flick spin.
	/// </summary>
	private Vector3 totalRotation;
	private float rotationSpeed;
	private InputType inputType;

	private void Awake()
	{
		cameraSystem = FindObjectOfType<CameraSystem>();
		SetInputType();
	}

	private void Start()
	{
		CalculateReferenceDif();
		
		if(zoomInAtStart)
		{
			cameraSystem.CubeZoomIn();
		}
	}

	private void Update() 
	{
		if(inputType == InputType.Touch)
		{
			TouchFreeRotation();
		}
		else if(inputType == InputType.Mouse)
		{
			MouseFreeRotation();
		}	
	}

	private void TouchFreeRotation()
	{
		// A press already in progress can always finish, even if a lock or pause was set during
		// it.
		if((!isLock && !isPaused && !isMouseLock) || pressed)
		{
			if(Input.touchCount > 0)
			{
				if(!pressed)
				{
					if(Input.GetTouch(0).phase == TouchPhase.Began)
					{
						pressed = true;
						OnDown();
						if(isLevelOver)
						{
							accelerateStartTime = Time.time;
							totalRotation = Vector3.zero;
						}
					}
				}
				else if(pressed)
				{
					if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
					{
						pressed = false;
						OnUp();
						if(isLevelOver)
						{
							CalculateAcceleration();
						}
					}
				}
			}	
		}

		// While not pressing before the level ends, the snap animation runs; after the level ends,
		// the cube spins instead.
		if(pressed && !isPaused && !isMouseLock)
		{
			OnPressing();		
		}
		else if(!isLevelOver)
		{
			if(localTime >= 0)
			{
				localTime -= Time.deltaTime * animationSpeed;
				// Slerp goes from startQ at localTime 1 to targetQ at 0, and clamps t, so the last
				// frame lands exactly on targetQ.
				cameraPivot.rotation = Quaternion.Slerp(targetQ,startQ,localTime);
			}
			else if(!detectLock)
			{
				cameraSystem.DetectFace();
				detectLock = true;
			}
		}
		else
		{
			RotateCube();
		}
	}

	private void MouseFreeRotation()
	{
		if((!isLock && !isPaused && !isMouseLock) || pressed)
		{
			if(!pressed && Input.GetMouseButtonDown(0))
			{
				pressed = true;
				OnDown();
				if(isLevelOver)
				{
					accelerateStartTime = Time.time;
					totalRotation = Vector3.zero;
				}
			}
			else if(pressed && Input.GetMouseButtonUp(0))
			{
				pressed = false;
				OnUp();
				if(isLevelOver)
				{
					CalculateAcceleration();
				}	
			}
		}

		if(pressed && !isPaused && !isMouseLock)
		{
			OnPressing();		
		}
		else if(!isLevelOver)
		{
			if(localTime >= 0)
			{
				localTime -= Time.deltaTime * animationSpeed;
				cameraPivot.rotation = Quaternion.Slerp(targetQ,startQ,localTime);
			}
			else if(!detectLock)
			{
				cameraSystem.DetectFace();
				detectLock = true;
			}
		}
		else
		{
			RotateCube();
		}
	}

	/// <summary>
	/// Turns by afterWinRotate each second, scaled by the rotationSpeed set by the coroutines.
	/// </summary>
	private void RotateCube()
	{		
		cameraPivot.Rotate(afterWinRotate * Time.deltaTime * rotationSpeed);
	}

	/// <summary>
	/// A press longer than 0.3 s restarts the default spin. A quicker flick spins by its own speed.
	/// Example: totalRotation (0, 100, -40), sensitivity 0.2 and 0.2 s give afterWinRotate (0, 100,
	/// -40) per second. StopAllCoroutines keeps two sequences from writing rotationSpeed at once.
	/// </summary>
	private void CalculateAcceleration()
	{
		if((Time.time - accelerateStartTime) > 0.3f)
		{
			StopAllCoroutines();
			StartCoroutine(SpeedUpSequence());
		}
		else
		{
			afterWinRotate = (totalRotation * accelerateSensivity) / (Time.time - accelerateStartTime);
			StopAllCoroutines();
			StartCoroutine(AccelerateDecaySequence());
		}
	}

	#region Animation Set Methods
	private void EnableFitAnimation()
	{
		enableFitAnimation = true;
	}

	private void DisableFitAnimation()
	{
		enableFitAnimation = false;
	}

	/// <summary>
	/// Reuses the release logic to snap from the current rotation.
	/// </summary>
	private void PlayFitAnimation()
	{
		OnUp();
	}

	
	#endregion

	#region Cube Variable Set Methods
	/// <summary>
	/// Only replaces the target; an active snap keeps slerping toward it.
	/// </summary>
	private void SetCameraRotation(Quaternion _rotation)
	{
		targetQ = _rotation;
	}

	private void SetFaceRotation(FaceRotationComponent _faceRotationComponent)
	{
		currentFace = _faceRotationComponent.cubemapFace;
	}
	#endregion

	#region Lock Methods
	/// <summary>
	/// Blocks starting a rotation while a piece is being dragged.
	/// </summary>
	private void OnPieceDrag()
	{
		isLock = true;
	}

	private void OnPieceDrop()
	{
		isLock = false;
	}

	private void OnPauseMode(bool _isPaused)
	{
		isPaused = _isPaused;
	}
	#endregion

	#region Calculation Methods
	private void CalculateReferenceDif()
	{
		float refDif = PlayerPrefs.GetFloat("RefDif");
		rotationSensivity = Mathf.RoundToInt((rotationSensivity / refDif));
	}
	#endregion

	/// <summary>
	/// Switches Update from snapping to the free spin and starts ramping it up.
	/// </summary>
	private void OnLevelOver()
	{
		isLevelOver = true;
		StartCoroutine(SpeedUpSequence());
	}

	private void SetMouseLock(bool _isMouseLock)
	{
		isMouseLock = _isMouseLock;
	}

	public void SetPauseLock(bool _isPaused)
	{
		isPaused = _isPaused;
	}

	/// <summary>
	/// Only exact unit vectors match; any other direction changes nothing.
	/// </summary>
	private void LockDirection(Vector2 direction)
	{
		if(direction == Vector2.left)
		{
			goLeft = false;
		}
		else if(direction == Vector2.right)
		{
			goRight = false;
		}
		else if(direction == Vector2.up)
		{
			goUp = false;
		}
		else if(direction == Vector2.down)
		{
			goDown = false;
		}
	}

	private void LockDirections()
	{
		goLeft = false;
		goRight = false;
		goUp = false;
		goDown = false;
	}

	private void UnlockDirection(Vector2 direction)
	{
		if(direction == Vector2.left)
		{
			goLeft = true;
		}
		else if(direction == Vector2.right)
		{
			goRight = true;
		}
		else if(direction == Vector2.up)
		{
			goUp = true;
		}
		else if(direction == Vector2.down)
		{
			goDown = true;
		}
	}

	private void UnlockDirections()
	{
		goLeft = true;
		goRight = true;
		goUp = true;
		goDown = true;
	}

	/// <summary>
	/// Resets the press duration and stores the start point that the first OnPressing delta is
	/// taken from.
	/// </summary>
	private void OnDown()
	{
		if(inputType == InputType.Touch)
		{
			previousMouse = Input.GetTouch(0).position;
		}
		else if(inputType == InputType.Mouse)
		{
			previousMouse = Input.mousePosition;
		}

		pressingTime = 0f;
		cameraSystem.CubeZoomOut();
	}

	/// <summary>
	/// When fit animation is off, release leaves the pivot where it is with no snap or zoom-in.
	/// </summary>
	private void OnUp()
	{
		if(enableFitAnimation)
		{
			localTime = 1f;
			detectLock = false;
			startQ = cameraPivot.rotation; 
			// Each Euler angle is snapped to the nearest multiple of 90 independently.
			targetQ = Quaternion.Euler(GetNormalAngle(cameraPivot.eulerAngles.x),
									   GetNormalAngle(cameraPivot.eulerAngles.y),
									   GetNormalAngle(cameraPivot.eulerAngles.z));
			
			if(enableTweak && pressingTime <= animationTweakTimeLimit && Mathf.Abs(defMouse[0]) <= animationMaxTweakDistance && Mathf.Abs(defMouse[1]) <= animationMaxTweakDistance)
			{
				if(Mathf.Abs(defMouse[0]) > Mathf.Abs(defMouse[1]) && Mathf.Abs(defMouse[0]) >= animationMinTweakDistance)
				{
					// Mostly horizontal flick: an extra quarter turn about local Y, in the
					// direction of the delta's sign.
					targetQ = targetQ * Quaternion.Euler(0,Mathf.Sign(defMouse[0])*90,0);	
				}
				else if(Mathf.Abs(defMouse[0]) < Mathf.Abs(defMouse[1]) && Mathf.Abs(defMouse[1]) >= animationMinTweakDistance)
				{
					// Mostly vertical flick: an extra quarter turn about local Z, with the sign
					// inverted to match the -Z axis used while dragging.
					targetQ = targetQ * Quaternion.Euler(0,0,Mathf.Sign(defMouse[1])*-90);	
				}
			}
			cameraSystem.CubeZoomIn();
		}
	}

	private void OnPressing()
	{
		Vector2 mousePosition = Vector2.zero;

		if(inputType == InputType.Touch)
		{
			mousePosition = Input.GetTouch(0).position;
		}
		else if(inputType == InputType.Mouse)
		{
			mousePosition = Input.mousePosition;
		}

		defMouse = mousePosition - previousMouse;

		if(isLevelOver)
		{
			// Accumulated before the direction masks, so locked directions still count toward the
			// flick spin.
			totalRotation += new Vector3(0, defMouse.x,defMouse.y * -1.0f);
		}

		// Zeroes each axis of the delta whose direction is locked; a zero component counts as left
		// or down.
		defMouse = defMouse.x > 0 ? new Vector2( defMouse.x * (goRight ? 1 : 0), defMouse.y) : new Vector2( defMouse.x * (goLeft ? 1 : 0), defMouse.y);
		defMouse = defMouse.y > 0 ? new Vector2( defMouse.x , defMouse.y * (goUp ? 1 : 0)) : new Vector2( defMouse.x , defMouse.y * (goDown ? 1 : 0));
		
		// Horizontal movement turns about Y and vertical about -Z, both scaled by frame time and
		// sensitivity.
		cameraPivot.Rotate(new Vector3(0,1,0),defMouse.x * Time.deltaTime * rotationSensivity);
		cameraPivot.Rotate(new Vector3(0,0,-1),defMouse.y * Time.deltaTime * rotationSensivity);
		previousMouse = mousePosition;
		pressingTime += Time.deltaTime;
	}

	/// <summary>
	/// Maps an angle to 0, 90, 180 or 270. Each band's upper edge is inclusive. Example: 100 gives
	/// 90, 320 gives 0, and exactly 45 gives 0.
	/// </summary>
	private float GetNormalAngle(float angle)
	{
		float angleX360 = angle % 360;
		if(45 < angleX360 && angleX360 <= 135)
		{
			return 90;
		}
		else if(135 < angleX360 && angleX360 <= 225)
		{
			return 180;
		}
		else if(225 < angleX360 && angleX360 <= 315)
		{
			return 270;
		}
		else
		{
			return 0;
		}

	}

	/// <summary>
	/// Resets the spin to defaultRotate and raises rotationSpeed linearly from 0 to 1 over
	/// accelerateDecayTime.
	/// </summary>
	private IEnumerator SpeedUpSequence()
	{
		afterWinRotate = defaultRotate;
		float t = 0;

		while (t < 1) 
		{
			rotationSpeed = t;
			yield return null;
			t += Time.deltaTime / accelerateDecayTime;
		}

		rotationSpeed = 1;
	}

	/// <summary>
	/// Lowers rotationSpeed from 1 to 0 over accelerateDecayTime, then hands back to the default
	/// ramp-up.
	/// </summary>
	private IEnumerator AccelerateDecaySequence()
	{
		rotationSpeed = 1;
		float t = 1;

		while (t > 0) 
		{
			rotationSpeed = t;
			yield return null;
			t -= Time.deltaTime / accelerateDecayTime;
		}

		rotationSpeed = 0;
		StartCoroutine(SpeedUpSequence());
	}

	/// <summary>
	/// Windows and macOS editors and players use the mouse; every other platform uses touch.
	/// </summary>
	private void SetInputType()
	{
		RuntimePlatform runtimePlatform = Application.platform;

		switch(runtimePlatform)
		{
			case RuntimePlatform.WindowsEditor:
				inputType = InputType.Mouse;
				break;
			case RuntimePlatform.WindowsPlayer:
				inputType = InputType.Mouse;
				break;
			case RuntimePlatform.OSXEditor:
				inputType = InputType.Mouse;
				break;
			case RuntimePlatform.OSXPlayer:
				inputType = InputType.Mouse;
				break;
			default:
				inputType = InputType.Touch;
				break;
		}
	}
}
