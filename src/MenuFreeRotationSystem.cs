using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MenuFreeRotationSystem : MonoBehaviour 
{	
	//Rotation sensitivity while dragging
	public float rotationSensivity = 5000;
	//Transform to rotate
	public Transform cameraPivot;
	// Transform to hold the cube centered in the middle
	public Transform cubePivot;
	// Color of respective border
	public Color borderColor;
	// Acceleration ratio
	public float accelerateSensivity = 0.2f;
	// Time to decay acceleration
	public float accelerateDecayTime = 3;
	//Is function locked?
	public bool isLock = false;
	//Is Inputs Locked?
	public bool isPaused = false;
	//Is Mouse Locked?
	public bool isMouseLock = false;
	
	//Default rotation speed
	private Vector3 defaultRotate = new Vector3(0f, 20f, 0f);
	
	// Is mouse pressed?
	private bool pressed = false;
	// Local time
	private float localTime;
	// Mouse positions
	private Vector2 previousMouse;
	private Vector2 defMouse;
	// Total pressed time
	private float pressingTime;
	// Time of acceleration start
	private float accelerateStartTime;
	// Total amount of screen drag
	private Vector3 totalRotation;
	//Position vector to lock rotation
	private Vector3 afterWinRotate;
	// Speed ratio 
	private float rotationSpeed;
	//Define Input System
	private InputType inputType;


	//Starting the rotation
	void Start()
	{
		// Calculate Difference in Reference Differences
		CalculateReferenceDif();
		
		// Setting Up the Borders
		if(SceneManager.GetActiveScene().buildIndex != 5)
		{
			SetBorderColor();
		}

		//Starting the Rotation
		StartRotation();

		//Setting up inputs
		SetInputType();
		
		afterWinRotate = defaultRotate;
	}
	
	//Updating rotation, calculations and tweenings
	void Update() 
	{ 
		if(inputType == InputType.Touch)
		{
			TouchFreeRotation();
		} 
		else if(inputType == InputType.Mouse)
		{
			MouseFreeRotation();
		}
	} //<--Update
	
	//Touch based free rotation
	void TouchFreeRotation()
	{
		// Works for mobile
		if(((!isLock && !isMouseLock) || pressed) && Input.touchCount > 0)
		{
			if(!pressed && Input.GetTouch(0).phase == TouchPhase.Began)
			{
				// Button Pressed
				pressed = true;
				// OnDown
				OnDown();
				accelerateStartTime = Time.time;
				totalRotation = Vector3.zero;
			}
			else if(pressed && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled))
			{
				// Button Rleased
				pressed = false;
				// On Acceleration
				CalculateAcceleration();
			}
		}
		
		// While dragging, the drag drives the rotation. Otherwise the automatic spin runs, scaled
		// by rotationSpeed.
		if(pressed && !isMouseLock && !isPaused)
		{
			// OnPressing 
			OnPressing();
		}
		else
		{
			// Rotate Cube
			RotateCube();
		}
	}
	
	void MouseFreeRotation()
	{
		// Works for desktops with mouse
		if((!isLock && !isMouseLock) || pressed) 
		{
			if(!pressed && Input.GetMouseButtonDown(0))
			{
				// Button Pressed
				pressed = true;
				// OnDown
				OnDown();
				accelerateStartTime = Time.time;
				totalRotation = Vector3.zero;
			}
			else if(pressed && Input.GetMouseButtonUp(0))
			{
				// Button Rleased
				pressed = false;
				// On Acceleration
				CalculateAcceleration();
			}
		}		
		
		if(pressed && !isMouseLock && !isPaused)
		{
			// OnPressing 
			OnPressing();
		}
		else
		{
			// Rotate Cube
			RotateCube();
		}
	}
	
	//Called to start rotation
	private void StartRotation()
	{
		StartCoroutine (SpeedUpSequence (true));
	}
	
	//Sets the free rotate mode
	public void SetFreeRotationLock(bool _isLock)
	{
		isLock = _isLock;
	}
	
	//Rotates the cube.
	private void RotateCube()
	{
		// afterWinRotate is in degrees per second, scaled by rotationSpeed, which the coroutines
		// keep between 0 and 1.
		cameraPivot.Rotate (afterWinRotate * Time.deltaTime * rotationSpeed);
	}
	
	//Static behaviour, on down.
	private void OnDown()
	{
	
		if (inputType == InputType.Touch)
		{
			// Seeding at the press point makes the first drag delta start from here, not from a
			// stale position.
			previousMouse = Input.GetTouch (0).position;
		} else if (inputType == InputType.Mouse)
		{
			previousMouse = Input.mousePosition;
		}
	
		pressingTime = 0;
	}
	
	//Calculates acceleration behaviour
	private void CalculateAcceleration()
	{
		// A press longer than 0.3 s counts as a hold and restarts the default spin without delay.
		// A shorter one is a flick: the spin becomes drag total × sensitivity / duration, e.g.
		// (0,100,0) × 0.2 / 0.2 s = (0,100,0) degrees per second.
		if(Time.time - accelerateStartTime > 0.3f)
		{
			// Stopping running ramps keeps two coroutines from writing rotationSpeed at once.
			StopAllCoroutines();
			StartCoroutine(SpeedUpSequence(false));
		}
		else
		{
			afterWinRotate = (totalRotation * accelerateSensivity) / (Time.time - accelerateStartTime);
			
			StopAllCoroutines();
			
			StartCoroutine(AccelerateDecaySequence());
		}
	}
	
	//Disables all button inputs via boolean
	private void DisableInputs()
	{
		isPaused = true;
	}
	
	//Enables all button inputs via boolean
	private void EnableInputs()
	{
		isPaused = false;
	}
	
	//Check if mouse is over ui of this object
	private void SetMouseLock(bool _isMouseLock)
	{
		isMouseLock = _isMouseLock;
	}

	//Calculating Sensivity according to diference reference
	private void CalculateReferenceDif()
	{
		// Getting Difference
		float difference = PlayerPrefs.GetFloat("RefDif");
		// Differentiating
		rotationSensivity = Mathf.Round(rotationSensivity/difference);
	}

	//Rotating while pressing, acceleration calculated another time.
	private void OnPressing()
	{
		Vector2 currentMouse = Vector2.zero;
		
		if (inputType == InputType.Touch)
		{
			currentMouse = Input.GetTouch (0).position;
		} 
		else if (inputType == InputType.Mouse)
		{
			currentMouse = Input.mousePosition;
		}			
		
		defMouse = currentMouse - previousMouse;
		// Horizontal drag accumulates on Y and vertical drag on negative Z, matching the two
		// Rotate calls below.
		totalRotation = totalRotation + new Vector3(0f, defMouse.x, defMouse.y * -1);
		cameraPivot.Rotate (new Vector3 (0, 1, 0), defMouse.x * Time.deltaTime * rotationSensivity);
		cameraPivot.Rotate (new Vector3 (0, 0, -1), defMouse.y * Time.deltaTime * rotationSensivity);
		previousMouse = currentMouse;
		pressingTime += Time.deltaTime;
	}
	
	//Setting border color
	private void SetBorderColor()
	{
		GameObject[] borderPosX = GameObject.FindGameObjectsWithTag("BorderPosX");
		GameObject[] borderPosY = GameObject.FindGameObjectsWithTag("BorderPosY");
		GameObject[] borderPosZ = GameObject.FindGameObjectsWithTag("BorderPosZ");
		GameObject[] borderNegX = GameObject.FindGameObjectsWithTag("BorderNegX");
		GameObject[] borderNegY = GameObject.FindGameObjectsWithTag("BorderNegY");
		GameObject[] borderNegZ = GameObject.FindGameObjectsWithTag("BorderNegZ");
		
		foreach(GameObject go in borderPosX)
			go.GetComponent<Renderer>().material.SetColor("_BorderColor", borderColor);
		
		foreach(GameObject go in borderPosY)
			go.GetComponent<Renderer>().material.SetColor("_BorderColor", borderColor);
		
		foreach(GameObject go in borderPosZ)
			go.GetComponent<Renderer>().material.SetColor("_BorderColor", borderColor);
		
		foreach(GameObject go in borderNegX)
			go.GetComponent<Renderer>().material.SetColor("_BorderColor", borderColor);
		
		foreach(GameObject go in borderNegY)
			go.GetComponent<Renderer>().material.SetColor("_BorderColor", borderColor);
		
		foreach(GameObject go in borderNegZ)
			go.GetComponent<Renderer>().material.SetColor("_BorderColor", borderColor);
	}
	
	//Tweening, Starting sequence
	IEnumerator SpeedUpSequence(bool isDelayed)
	{
		// Every call resets the spin direction to defaultRotate, so a flick's direction is lost
		// when this runs.
		afterWinRotate = defaultRotate;
		
		if(isDelayed)
		{
			// When delayed, waits about 3 seconds before ramping.
			for (float t = 0f; t < 1f; t+= Time.deltaTime / 3f) 
			{
				yield return null;
			}
		}
		
		// Ramps rotationSpeed from 0 to 1 over accelerateDecayTime seconds, then pins it at
		// exactly 1.
		for (float t = 0f; t < 1f; t+= Time.deltaTime / accelerateDecayTime) 
		{
			rotationSpeed = t;
			yield return null;
		}
		rotationSpeed = 1f;
	}
	
	//Tweening, Acceleration Sequence
	IEnumerator AccelerateDecaySequence()
	{
		rotationSpeed = 1;
		// Decays the flick from 1 to 0 over accelerateDecayTime, then hands back to the default
		// spin ramp.
		for (float t = 1f; t > 0f; t-= Time.deltaTime / accelerateDecayTime) 
		{
			rotationSpeed = t;
			yield return null;
		}
		rotationSpeed = 0;
		StartCoroutine(SpeedUpSequence(false));
	}

	//Setting Input Methods
	void SetInputType()
	{
		// Editor and desktop players use the mouse. Every other platform uses touch.
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			inputType = InputType.Mouse;
		}
		else
		{
			inputType = InputType.Touch;
		}
	}
} //<---MenuFreeRotationSystem
