/*
 * Lets the player drag puzzle pieces across the cube face currently shown by the camera and drop
 * them into a grid of cells. OnPieceDrag starts a drag by frees the piece's cells, and Update then
 * moves the piece in the face's plane each frame under the touch or mouse pointer. OnPieceDrop
 * snaps the piece to the nearest row and column. If its footprint fits, it marks the new cells
 * occupied; otherwise it re-marks the old ones. Grid state lives in the current GridController's
 * cellArray, and the row, column and footprint fields are shared between the drag and drop calls,
 * so a drop relies on the values the matching drag stored.
 */
using UnityEngine;

public class DragDropSystem : MonoBehaviour 
{
	/// <summary>
	/// World distance the held piece is moved along the face's axis while dragging, taken from its
	/// position at pick-up.
	/// </summary>
	public float pushAmount;

	/// <summary>
	/// Set by OnPieceDrag and cleared first thing in OnPieceDrop; while it is true, Update
	/// repositions the piece every frame.
	/// </summary>
	[HideInInspector] public bool isDraging;

	/// <summary>
	/// Set on both pick-up and drop and cleared only by Unlock, so a new drag or drop is refused
	/// until AfterAnimationFinished runs.
	/// </summary>
	private bool isLock;
	private bool isPaused;
	/// <summary>
	/// Grid cell of the piece's origin when it was picked up; a rejected drop copies these back
	/// into the current row and column.
	/// </summary>
	[HideInInspector] public int oldClosestRow;
	[HideInInspector] public int oldClosestColumn;
	[HideInInspector] public int currentClosestRow;
	[HideInInspector] public int currentClosestColumn;
	private Vector3 forwardVector;
	private Vector3 backwardVector;
	private LevelSystem levelLoaderSystem;
	public Transform parentPieces;
	private Camera mainCam;
	private GameObject selectedPiece;
	private Transform selectedPieceTransform;
	private float currentClosestDifference;
	private Vector3 dif;
	private Vector3 mouseDif;
	/// <summary>
	/// Footprint copied from the dragged piece, indexed [row, column] from its origin cell; only
	/// entries equal to 1 take up a grid cell.
	/// </summary>
	private int[,] collisionCheckData;
	private int numberOfRows;
	private int numberOfColumns;
	private CameraSystem cameraSystem;
	private GridController currentGridController;
	private CubemapFace currentFace;
	private float rowPosition;
	private float columnPosition;
	private int numberOfCells;
	private CubeComponent currentPiece;
	private SelectableComponent[] selectableComponents;
	private InputType inputType;

	private void Awake()
	{
		mainCam = FindObjectOfType<Camera>();
		cameraSystem = FindObjectOfType<CameraSystem>();
		levelLoaderSystem = FindObjectOfType<LevelSystem>();
		SetInputType();
	}

	private void Start()
	{
		// Runs in Start, so only children under parentPieces at that moment are cached.
		CacheSelectableComponents();
	}

	void Update() 
	{
		if(inputType == InputType.Touch)
		{
			TouchDragDrop();
		}
		else if(inputType == InputType.Mouse)
		{
			MouseDragDrop();
		}
	}

	/// <summary>
	/// Reads only the first touch; a touch that begins over a CubeComponent selects it, and the end
	/// or cancel of that touch deselects the last piece selected.
	/// </summary>
	private void TouchDragDrop()
	{
		if ((Input.touchCount > 0)) 
		{
		
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				RaycastHit hit = new RaycastHit();
				if(Physics.Raycast(ray,out hit))
				{
					Transform objHit = hit.transform;

					if(objHit.GetComponent<CubeComponent>())
					{
						currentPiece = objHit.GetComponent<CubeComponent>();
						currentPiece.SelectPiece();	
					}
				}
			}
			else if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
			{
				if(currentPiece != null)
				{
					currentPiece.DeselectPiece();
				}
			}
		}

		if(isDraging) 
		{
			// The pointer is projected onto the near clip plane; each face case keeps the two
			// in-plane coordinates and replaces the axis along the face's normal with the pushed
			// coordinate stored at pick-up.
			Vector3 pz = mainCam.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, mainCam.nearClipPlane));
			switch(currentFace)
			{
			case CubemapFace.PositiveX:
				// Example: a piece picked up at x = 2 with pushAmount 0.5 is held at x = 2.5 while
				// y and z follow the pointer plus the grab offset.
				selectedPieceTransform.position = new Vector3(forwardVector.x, pz.y, pz.z) + mouseDif;
				break;
			case CubemapFace.NegativeX:
				selectedPieceTransform.position = new Vector3(backwardVector.x, pz.y, pz.z) + mouseDif;
				break;
			case CubemapFace.PositiveY:
				selectedPieceTransform.position = new Vector3(pz.x, forwardVector.y, pz.z) + mouseDif;
				break;
			case CubemapFace.NegativeY:
				selectedPieceTransform.position = new Vector3(pz.x, backwardVector.y, pz.z) + mouseDif;
				break;
			case CubemapFace.PositiveZ:
				selectedPieceTransform.position = new Vector3(pz.x, pz.y, forwardVector.z) + mouseDif;
				break;
			case CubemapFace.NegativeZ:
				selectedPieceTransform.position = new Vector3(pz.x, pz.y, backwardVector.z) + mouseDif;
				break;
			}
		}
	}

	private void MouseDragDrop()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
			if(Physics.Raycast(ray,out hit))
			{
				Transform objHit = hit.transform;
				if(objHit.GetComponent<CubeComponent>())
				{
					currentPiece = objHit.GetComponent<CubeComponent>();
					currentPiece.SelectPiece();	
				}
			}
		}
		else if(Input.GetMouseButtonUp(0))
		{
			if(currentPiece != null)
			{
				currentPiece.DeselectPiece();
			}
		}

		if(isDraging) 
		{
			// Same placement as the touch path, using the mouse position instead of the first
			// touch.
			Vector3 pz = mainCam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mainCam.nearClipPlane));
			switch(currentFace)
			{
			case CubemapFace.PositiveX:
				selectedPieceTransform.position = new Vector3(forwardVector.x, pz.y, pz.z) + mouseDif;
				break;
			case CubemapFace.NegativeX:
				selectedPieceTransform.position = new Vector3(backwardVector.x, pz.y, pz.z) + mouseDif;
				break;
			case CubemapFace.PositiveY:
				selectedPieceTransform.position = new Vector3(pz.x, forwardVector.y, pz.z) + mouseDif;
				break;
			case CubemapFace.NegativeY:
				selectedPieceTransform.position = new Vector3(pz.x, backwardVector.y, pz.z) + mouseDif;
				break;
			case CubemapFace.PositiveZ:
				selectedPieceTransform.position = new Vector3(pz.x, pz.y, forwardVector.z) + mouseDif;
				break;
			case CubemapFace.NegativeZ:
				selectedPieceTransform.position = new Vector3(pz.x, pz.y, backwardVector.z) + mouseDif;
				break;
			}
		}
	}

	#region Called At Start
	/// <summary>
	/// A child without a SelectableComponent leaves a null entry in the array.
	/// </summary>
	private void CacheSelectableComponents()
	{
		selectableComponents = new SelectableComponent[parentPieces.childCount];
		for(int i = 0 ; i < parentPieces.childCount ; i++)
		{
			selectableComponents[i] = parentPieces.GetChild(i).GetComponent<SelectableComponent>();
		}
	}
	#endregion

	#region Disable - Enable Drag Drop Methods
	private void DisablePiecesDragAndDrop()
	{
		foreach(SelectableComponent selectableComponent in selectableComponents)
		{
			selectableComponent.DisablePiece();
		}
	}

	private void EnablePiecesDragAndDrop()
	{
		foreach(SelectableComponent selectableComponent in selectableComponents)
		{
			selectableComponent.EnablePiece();
		}
	}

	private void DisablePieceDragAndDrop(SelectableComponent selectableComponent)
	{
		selectableComponent.DisablePiece();
	}

	private void EnablePieceDragAndDrop(SelectableComponent selectableComponent)
	{
		selectableComponent.EnablePiece();
	}
	#endregion

	#region Called At Begin Of Drag
	/// <summary>
	/// Drags start only in orthographic camera mode, when not locked and not paused. The order
	/// matters: DetectCurrentPosition sets the face and cell that both the old-cell copy and
	/// CalculateMouseDif read.
	/// </summary>
	public void OnPieceDrag(SelectableComponent selectedPieceComponent)
	{
		if(cameraSystem.orthoOn && !isLock && !isPaused)
		{
			selectedPieceTransform = selectedPieceComponent.transform;
			collisionCheckData = selectedPieceComponent.collisionCheckData;
			numberOfRows = selectedPieceComponent.numberOfRows;
			numberOfColumns = selectedPieceComponent.numberOfColumns;	
			DetectCurrentPosition();

			oldClosestRow = currentClosestRow;
			oldClosestColumn = currentClosestColumn;
			// Frees the piece's own cells so the drop check does not reject it for overlapping
			// where it started.
			ClearOldCollisions();
			
			CalculateMouseDif();
			SetForwardAmount();
			isDraging = true;
			Lock();
			// SendMessage calls the named method on every component of this GameObject that has
			// it.
			SendMessage("SelectPiece",selectedPieceTransform.gameObject);
			SendMessage("PlayHoldingAnimation");
		}
	}
	#endregion

	#region Called At Drop Of Drag
	/// <summary>
	/// Needs the lock and drag flags set by a previous OnPieceDrag, so a second drop without a drag
	/// does nothing.
	/// </summary>
	public void OnPieceDrop()
	{
		if(isLock && isDraging && !isPaused)
		{
			isDraging = false;
			// Recomputes the nearest cell from where the piece was released, using the face read
			// at this moment.
			DetectCurrentPosition();

			if(CheckPlaceAvailability())
			{
				SetNewCollisions();
				// Stores the accepted cell on the piece's SelectableComponent.
				SetLocation();
				Lock();
				SendMessage("PlayFittingAnimation",GetPosition());
				SendMessage("OnWinConditionCheck");
				SendMessage("SaveLevel");
			}
			else
			{	
				// On a rejected drop the piece's cells are restored at the old origin, and the
				// escape animation is sent that cell's position.
				currentClosestColumn = oldClosestColumn;
				currentClosestRow = oldClosestRow;
				SetNewCollisions();
				Lock();
				SendMessage("PlayEscapingAnimation",GetPosition());
			}
		}
	}
	#endregion

	#region Calculation Methods
	/// <summary>
	/// Maps the face to the world axes used as grid coordinates. X faces use y as row and z as
	/// column, Y faces use z and x, and Z faces use y and x. The face's sign does not change the
	/// mapping.
	/// </summary>
	private void DetectCurrentPosition()
	{
		currentGridController = cameraSystem.currentGridController;
		currentFace = cameraSystem.currentFace;

		switch(currentFace)
		{
		case CubemapFace.PositiveX: 
			rowPosition = selectedPieceTransform.position.y;
			columnPosition = selectedPieceTransform.position.z;
			break;
		case CubemapFace.PositiveY:
			rowPosition = selectedPieceTransform.position.z;
			columnPosition = selectedPieceTransform.position.x;
			break;
		case CubemapFace.PositiveZ:
			rowPosition = selectedPieceTransform.position.y;
			columnPosition = selectedPieceTransform.position.x;
			break;

		case CubemapFace.NegativeX:			
			rowPosition = selectedPieceTransform.position.y;
			columnPosition = selectedPieceTransform.position.z;
			break;
		case CubemapFace.NegativeY:
			rowPosition = selectedPieceTransform.position.z;
			columnPosition = selectedPieceTransform.position.x;
			break;
		case CubemapFace.NegativeZ:
			rowPosition = selectedPieceTransform.position.y;
			columnPosition = selectedPieceTransform.position.x;
			break;
		}

		FindClosestVectors();
	}
	#endregion

	#region Boundry Check Methods
	/// <summary>
	/// Picks the index of the nearest row value and then of the nearest column value. Example:
	/// rowArray {0, 1, 2} with rowPosition 1.3 gives distances 1.3, 0.3 and 0.7, so row 1. On a tie
	/// the first index wins because the comparison is strict.
	/// </summary>
	private void FindClosestVectors()
	{
		// Starting distance; if every entry is 100 or more away, the previous row or column index
		// is kept.
		currentClosestDifference = 100;

		for(int i = 0 ; i < currentGridController.rowArray.Length ; i ++)
		{
			float dif = rowPosition - currentGridController.rowArray[i];
			dif = Mathf.Abs(dif);
			
			if(dif < currentClosestDifference)
			{
				currentClosestDifference = dif;
				currentClosestRow = i;
			}
		}

		currentClosestDifference = 100;

		for(int ii = 0 ; ii < currentGridController.columnArray.Length ; ii ++)
		{
			float dif = columnPosition - currentGridController.columnArray[ii];
			dif = Mathf.Abs(dif);
			
			if(dif < currentClosestDifference)
			{
				currentClosestDifference = dif;
				currentClosestColumn = ii;
			}
		}
	}

	private void OnPauseMode(bool _isPaused)
	{
		isPaused = _isPaused;
	}

	/// <summary>
	/// Rejects footprints that run past the grid edge, then any footprint cell that is already
	/// occupied. Example: with 5 cells, origin row 3 and a 3-row piece, 3 + 3 = 6 &gt; 5, so it
	/// fails.
	/// </summary>
	private bool CheckPlaceAvailability()
	{
		numberOfCells = levelLoaderSystem.numberOfCells;
		if(currentClosestRow + numberOfRows > numberOfCells )
		{
			return false;
		}
		if(currentClosestColumn + numberOfColumns > numberOfCells)
		{
			return false;
		}
		for(int i = 0 ; i < numberOfRows ; i ++)
		{
			for(int j = 0; j < numberOfColumns ; j ++)
			{
				if(collisionCheckData[i,j] == 1)
				{
					// Only cells the footprint marks with 1 are checked, so holes in a piece's
					// shape may sit over occupied cells.
					if(currentGridController.cellArray[currentClosestRow + i , currentClosestColumn + j].isOccupied == 1)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Uses the old origin, so it must run after oldClosestRow and oldClosestColumn are set.
	/// </summary>
	private void ClearOldCollisions()
	{
		for(int i = 0 ; i < numberOfRows ; i ++)
		{
			for(int j = 0; j < numberOfColumns ; j ++)
			{
				if(collisionCheckData[i,j] == 1)
				{
					currentGridController.cellArray[oldClosestRow + i , oldClosestColumn + j].isOccupied = 0;
				}
			}
		}
	}

		/// <summary>
		/// Uses the current origin, which on a rejected drop has already been reset to the old one.
		/// </summary>
		private void SetNewCollisions()
	{
		for(int i = 0 ; i < numberOfRows ; i ++)
		{
			for(int j = 0; j < numberOfColumns ; j ++)
			{
				if(collisionCheckData[i,j] == 1)
				{
					currentGridController.cellArray[currentClosestRow + i , currentClosestColumn + j].isOccupied = 1;
				}
			}
		}
	}
	#endregion

	#region Location Set Methods
		private void SetPosition()
	{
		selectedPieceTransform.position = currentGridController.cellArray[currentClosestRow , currentClosestColumn].cellPosition;
	}

	/// <summary>
	/// Position of the origin cell, sent to the fitting and escaping animations.
	/// </summary>
	private Vector3 GetPosition()
	{
		return currentGridController.cellArray[currentClosestRow , currentClosestColumn].cellPosition;
	}

	private void SetLocation()
	{
		SelectableComponent component = selectedPieceTransform.GetComponent<SelectableComponent>();
		component.locationRow = currentClosestRow;
		component.locationColumn = currentClosestColumn;
	}
	#endregion

	#region Direction Set Methods
	/// <summary>
	/// Offset from pointer to piece in the face's plane, with the normal axis zeroed. Adding it
	/// back while dragging keeps the piece from jumping to the pointer. Example: piece at (1, 2, 0)
	/// and pointer at (0.5, 2.5, 0) on a Z face give (0.5, -0.5, 0).
	/// </summary>
	private void CalculateMouseDif()
	{
		Vector3 mouseVector = Vector3.zero;

		if(inputType == InputType.Touch)
		{
			mouseVector = mainCam.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, mainCam.nearClipPlane));
		}
		else if(inputType == InputType.Mouse)
		{
			mouseVector = mainCam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mainCam.nearClipPlane));
		}
		
		Vector3 pieceVector = selectedPieceTransform.position;

		if(currentFace == CubemapFace.PositiveX || currentFace == CubemapFace.NegativeX)
		{
			mouseDif = new Vector3( 0,  pieceVector.y - mouseVector.y , pieceVector.z - mouseVector.z);
		}
		else if(currentFace == CubemapFace.PositiveZ || currentFace == CubemapFace.NegativeZ)
		{
			mouseDif = new Vector3( pieceVector.x - mouseVector.x ,  pieceVector.y - mouseVector.y , 0);
		}
		else if(currentFace == CubemapFace.PositiveY || currentFace == CubemapFace.NegativeY)
		{
			mouseDif = new Vector3( pieceVector.x - mouseVector.x , 0, pieceVector.z - mouseVector.z);
		}
	}

	/// <summary>
	/// Shifts every axis by pushAmount. The drag code reads only the normal-axis component, taking
	/// forward for positive faces and backward for negative ones.
	/// </summary>
	private void SetForwardAmount()
	{
		forwardVector = new Vector3(selectedPieceTransform.position.x + pushAmount , 
									selectedPieceTransform.position.y + pushAmount,
									selectedPieceTransform.position.z + pushAmount);
		backwardVector = new Vector3(selectedPieceTransform.position.x - pushAmount , 
									selectedPieceTransform.position.y - pushAmount,
									selectedPieceTransform.position.z - pushAmount);
	}
	#endregion

	#region Lock Methods
	/// <summary>
	/// In this class this is the only path to Unlock.
	/// </summary>
	private void AfterAnimationFinished()
	{
		Unlock();
	}

	private void Lock()
	{
		isLock = true;
	}

	private void Unlock()
	{
		isLock = false;
	}
	#endregion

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
