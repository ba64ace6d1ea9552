/*
 * Unity component holding two private Material fields and no behaviour.
 */
using UnityEngine;

public class FaceComponent : MonoBehaviour 
{
	private Material colorMaterial;
	private Material borderMaterial;
}
