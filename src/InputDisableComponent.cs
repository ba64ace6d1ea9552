using UnityEngine;
using UnityEngine.EventSystems;

public class InputDisableComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler 
{
	//All game systems
	public Transform allSystems;
	
	// Mouse on this object?
	public void OnPointerEnter(PointerEventData eventData)
	{
		allSystems.SendMessage("SetMouseLock", true);
	}
	
	// Mouse out this object?
	public void OnPointerExit(PointerEventData eventData)
	{
		allSystems.SendMessage("SetMouseLock", false);
	}
}
