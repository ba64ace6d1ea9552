/*
 * Stretches and rotates a UI image into a line between two points.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILineComponent: MonoBehaviour
{
    public RectTransform imageRectTransform;
    public float lineWidth;

    //Ugly mathematics
    //Ugly code to connect levels
    public void DrawUILine(Vector3 startPoint, Vector3 targetPoint)
    {
        // The left-middle pivot pins the line at startPoint. For example, (0,0) to (3,4) gives
        // length 5 at about 53°.
        Vector3 differenceVector = targetPoint - startPoint;

        imageRectTransform.sizeDelta = new Vector2(differenceVector.magnitude, lineWidth);
        imageRectTransform.pivot = new Vector2(0, 0.5f);
        imageRectTransform.position = startPoint;
        float angle = Mathf.Atan2(differenceVector.y, differenceVector.x) * Mathf.Rad2Deg;
        imageRectTransform.rotation = Quaternion.Euler(0, 0, angle);
    }
}
