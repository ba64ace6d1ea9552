/*
 * Moves a selected piece in three modes driven by Update. Holding nudges the piece toward an
 * offset derived from the current touch, while Fitting and Escaping tween it from where it stands
 * to a given position and then release it. Each Play method sets the mode, plays a sound, resets
 * the animation clock and sets the target; Update then advances the clock and places the piece
 * through the shared curve. When Fitting or Escaping ends, the piece is dropped and
 * AfterAnimationFinished is sent to this GameObject.
 */
using UnityEngine;

public class AnimationSystem : MonoBehaviour
{
    public Camera mainCamera;
    public Transform reference;
    public AnimationCurve curve;

    /// <summary>
    /// When false, PlayHoldingAnimation leaves targetPosition as it is, which after DeselectPiece
    /// is zero, so Holding adds nothing to the position.
    /// </summary>
    public bool playHoldingAnimation;

    /// <summary>
    /// Length of every mode's tween in seconds; Update divides by it, so it must be above zero.
    /// </summary>
    public float animationTime;
    /// <summary>
    /// Extra distance added to the bottom offset in CalculateTargetPosition, e.g. a pushValue.y of
    /// 2.5 plus a fingerValue of 1 gives a holdingDif.y of 3.5.
    /// </summary>
    public float fingerValue;

    private GameObject piece;
    private PieceAnimation state;

    /// <summary>
    /// Seconds since the current mode began; each Play method resets it to zero and Update advances
    /// it.
    /// </summary>
    private float localAnimationTime;
    private Vector3 targetPosition;
    private Vector3 startPosition;

    private FaceRotationComponent faceRotationComponent;
    public FaceRotation faceRotation;

    private Vector2 pushValue;
    private Vector2 holdingDif;

    private void SelectPiece(GameObject piece)
    {
        this.piece = piece;
    }

    private void DeselectPiece()
    {
        piece = null;
        // Clearing the target matters for Holding, whose per-frame addition would otherwise reuse
        // the last piece's offset.
        targetPosition = Vector3.zero;
    }

    private void PlayHoldingAnimation()
    {
        state = PieceAnimation.Holding;

        AudioSystem.instance.PlaySound2D("Plop");

        localAnimationTime = 0;

        if (playHoldingAnimation)
            CalculateTargetPosition();
    }

    private void PlayFittingAnimation(Vector3 targetPosition)
    {
        state = PieceAnimation.Fitting;

        AudioSystem.instance.PlaySound2D("SuccessPlop");

        localAnimationTime = 0;

        this.targetPosition = targetPosition;
        // Fitting and Escaping interpolate from the position at the moment of the call, so a piece
        // must already be set because piece.transform is read here.
        startPosition = piece.transform.position;
    }

    private void PlayEscapingAnimation(Vector3 targetPosition)
    {
        state = PieceAnimation.Escaping;

        AudioSystem.instance.PlaySound2D("FailPlop");

        localAnimationTime = 0;

        this.targetPosition = targetPosition;
        startPosition = piece.transform.position;
    }

    private void Update()
    {
        if (piece != null)
        {
            // Time only advances while below animationTime, so it ends at most one frame's
            // deltaTime past it.
            if (localAnimationTime < animationTime)
                IncreaseLocalAnimationTime();

            switch (state)
            {
                case PieceAnimation.Holding:
                    // Holding adds the curve-scaled target to the current position every frame
                    // instead of setting it, so the offsets sum over frames; e.g. a target of (0,
                    // 1.3, 0) with a curve value of 0.5 moves the piece up 0.65 in that frame.
                    piece.transform.position += GetVectorOnCurve(Vector3.zero, targetPosition, localAnimationTime * 1f / animationTime);
                    break;
                case PieceAnimation.Fitting:
                    // Absolute placement between the stored start and target: with animationTime
                    // 0.5 and 0.25 s elapsed the ratio is 0.5, and a linear curve puts the piece
                    // halfway.
                    piece.transform.position = GetVectorOnCurve(startPosition, targetPosition, localAnimationTime * 1f / animationTime);
                    break;
                case PieceAnimation.Escaping:
                    piece.transform.position = GetVectorOnCurve(startPosition, targetPosition, localAnimationTime * 1f / animationTime);
                    break;
                default:
                    break;
            }

            // Holding never ends here; only Fitting and Escaping drop the piece once their time is
            // used up, and the message goes out after the piece is cleared.
            if (localAnimationTime >= animationTime && state != PieceAnimation.Holding)
            {
                DeselectPiece();
                SendMessage("AfterAnimationFinished");
            }
        }
    }

    private void IncreaseLocalAnimationTime()
    {
        localAnimationTime += Time.deltaTime;
    }

    private Vector3 GetVectorOnCurve(Vector3 start, Vector3 end, float delta)
    {
        // Maps the curve value onto the segment: start (0, 0, 0), end (0, 2, 0) and a curve value
        // of 0.5 give (0, 1, 0); curve values outside 0 to 1 overshoot the segment.
        return (end - start) * curve.Evaluate(delta) + start;
    }

    private enum PieceAnimation
    {
        Holding, Fitting, Escaping
    }

    private void CalculateTargetPosition()
    {
        // Projects the first touch onto the camera's near clip plane in world space;
        // Input.GetTouch(0) needs at least one active touch.
        Vector3 touchPosition = mainCamera.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, mainCamera.nearClipPlane));

        FindBottomPosition();
        // Only the y component of holdingDif is used below: the bottom offset plus fingerValue.
        holdingDif = new Vector2(pushValue.x, pushValue.y + fingerValue);

        //---Rotating around yAxis
        if (Mathf.RoundToInt(reference.position.x) == -1)
        {
            // The rounded reference position picks one world axis and a sign; for x = ±1, a y of
            // ±2 moves along y and ±3 along z. The target is the touch coordinate minus the piece
            // coordinate on that axis, shifted by holdingDif.y: with holdingDif.y 1.5, piece y 0.2
            // and touch y 3, the target y is -1.5 - 0.2 + 3 = 1.3. If no branch matches,
            // targetPosition keeps its earlier value.
            if (Mathf.RoundToInt(reference.position.y) == -2)
            {
                targetPosition = new Vector3(0, -holdingDif.y - piece.transform.position.y + touchPosition.y, 0);
            }
            else if (Mathf.RoundToInt(reference.position.y) == 2)
            {
                targetPosition = new Vector3(0, holdingDif.y - piece.transform.position.y + touchPosition.y, 0);
            }
            else if (Mathf.RoundToInt(reference.position.y) == -3)
            {
                targetPosition = new Vector3(0, 0, -holdingDif.y - piece.transform.position.z + touchPosition.z);
            }
            else if (Mathf.RoundToInt(reference.position.y) == 3)
            {
                targetPosition = new Vector3(0, 0, holdingDif.y - piece.transform.position.z + touchPosition.z);
            }
        }
        else if (Mathf.RoundToInt(reference.position.x) == 1)
        {
            if (Mathf.RoundToInt(reference.position.y) == -2)
            {
                targetPosition = new Vector3(0, -holdingDif.y - piece.transform.position.y + touchPosition.y, 0);
            }
            else if (Mathf.RoundToInt(reference.position.y) == 2)
            {
                targetPosition = new Vector3(0, holdingDif.y - piece.transform.position.y + touchPosition.y, 0);
            }
            else if (Mathf.RoundToInt(reference.position.y) == -3)
            {
                // Compared with the x = -1 group, the z cases here flip the sign of holdingDif.y.
                targetPosition = new Vector3(0, 0, holdingDif.y - piece.transform.position.z + touchPosition.z);
            }
            else if (Mathf.RoundToInt(reference.position.y) == 3)
            {
                targetPosition = new Vector3(0, 0, -holdingDif.y - piece.transform.position.z + touchPosition.z);
            }
        }

        //---Rotating around zAxis
        else if (Mathf.RoundToInt(reference.position.y) == -1)
        {
            if (Mathf.RoundToInt(reference.position.z) == -2)
            {
                // For y = ±1 the rounded z picks the axis: ±2 moves along z and ±3 along x.
                targetPosition = new Vector3(0, 0, -holdingDif.y - piece.transform.position.z + touchPosition.z);
            }
            else if (Mathf.RoundToInt(reference.position.z) == 2)
            {
                targetPosition = new Vector3(0, 0, holdingDif.y - piece.transform.position.z + touchPosition.z);
            }
            else if (Mathf.RoundToInt(reference.position.z) == -3)
            {
                targetPosition = new Vector3(-holdingDif.y - piece.transform.position.x + touchPosition.x, 0, 0);
            }
            else if (Mathf.RoundToInt(reference.position.z) == 3)
            {
                targetPosition = new Vector3(holdingDif.y - piece.transform.position.x + touchPosition.x, 0, 0);
            }
        }
        else if (Mathf.RoundToInt(reference.position.y) == 1)
        {
            if (Mathf.RoundToInt(reference.position.z) == -2)
            {
                targetPosition = new Vector3(0, 0, -holdingDif.y - piece.transform.position.z + touchPosition.z);
            }
            else if (Mathf.RoundToInt(reference.position.z) == 2)
            {
                targetPosition = new Vector3(0, 0, holdingDif.y - piece.transform.position.z + touchPosition.z);
            }
            else if (Mathf.RoundToInt(reference.position.z) == -3)
            {
                targetPosition = new Vector3(holdingDif.y - piece.transform.position.x + touchPosition.x, 0, 0);
            }
            else if (Mathf.RoundToInt(reference.position.z) == 3)
            {
                targetPosition = new Vector3(-holdingDif.y - piece.transform.position.x + touchPosition.x, 0, 0);
            }
        }

        //---Rotating around xAxis
        else if (Mathf.RoundToInt(reference.position.z) == -1)
        {
            // For z = ±1 the rounded x picks the axis: ±2 moves along x and ±3 along y.
            if (Mathf.RoundToInt(reference.position.x) == -2)
            {
                targetPosition = new Vector3(-holdingDif.y - piece.transform.position.x + touchPosition.x, 0, 0);
            }
            else if (Mathf.RoundToInt(reference.position.x) == 2)
            {
                targetPosition = new Vector3(holdingDif.y - piece.transform.position.x + touchPosition.x, 0, 0);
            }
            else if (Mathf.RoundToInt(reference.position.x) == -3)
            {
                targetPosition = new Vector3(0, -holdingDif.y - piece.transform.position.y + touchPosition.y, 0);
            }
            else if (Mathf.RoundToInt(reference.position.x) == 3)
            {
                targetPosition = new Vector3(0, holdingDif.y - piece.transform.position.y + touchPosition.y, 0);
            }
        }
        else if (Mathf.RoundToInt(reference.position.z) == 1)
        {
            if (Mathf.RoundToInt(reference.position.x) == -2)
            {
                targetPosition = new Vector3(-holdingDif.y - piece.transform.position.x + touchPosition.x, 0, 0);
            }
            else if (Mathf.RoundToInt(reference.position.x) == 2)
            {
                targetPosition = new Vector3(holdingDif.y - piece.transform.position.x + touchPosition.x, 0, 0);
            }
            else if (Mathf.RoundToInt(reference.position.x) == -3)
            {
                // Under z = 1 the x = ±3 cases use the opposite sign to the z = -1 group.
                targetPosition = new Vector3(0, holdingDif.y - piece.transform.position.y + touchPosition.y, 0);
            }
            else if (Mathf.RoundToInt(reference.position.x) == 3)
            {
                targetPosition = new Vector3(0, -holdingDif.y - piece.transform.position.y + touchPosition.y, 0);
            }
        }
    }

    private void SetFaceRotation(FaceRotationComponent _faceRotationComponent)
    {
        faceRotationComponent = _faceRotationComponent;
        // Copies the component's rotation into the field FindBottomPosition reads, so this must
        // run before a holding animation for the offset to match the piece's face.
        faceRotation = faceRotationComponent.faceRotation;
    }

    private void FindBottomPosition()
    {
        // The piece must carry a SelectableComponent, since its row and column counts and scale
        // are read below.
        SelectableComponent selectedComponent = piece.GetComponent<SelectableComponent>();

        switch (faceRotation)
        {
            case FaceRotation.Up:
                // Up uses the far end of the rows: 3 rows at modelScale 1 give 2.5. Down and Right
                // use half a cell, and Left uses the columns the same way Up uses the rows.
                pushValue = new Vector2(0, (selectedComponent.numberOfRows - 0.5f) * selectedComponent.modelScale);
                break;
            case FaceRotation.Down:
                pushValue = new Vector2(0, 0.5f * selectedComponent.modelScale);
                break;
            case FaceRotation.Left:
                pushValue = new Vector2(0, (selectedComponent.numberOfColumns - 0.5f) * selectedComponent.modelScale);
                break;
            case FaceRotation.Right:
                pushValue = new Vector2(0, 0.5f * selectedComponent.modelScale);
                break;
            default:
                // Any other rotation falls back to (1, 1), whose y of 1 then feeds holdingDif.
                pushValue = new Vector2(1, 1);
                break;
        }
    }
}
