using UnityEngine;
using UnityEngine.UI;

public class ColorSystem : MonoBehaviour
{
	public static ColorSystem instance;

	// 0 classic, 1 endless
	public int selectedColorSchemeID;
	public ColorScheme[] colorSchemes;
	public GameColor[] gameColors;

	// Painted with the face colors of the selected scheme, in order
	public Material[] materials;
	// Painted with the last color of the selected scheme
	public Image[] uiImages;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		PaintScene();
	}

	public void PaintScene()
	{
		RecolorMaterials();
		RecolorImages();
	}

	public void RecolorMaterials()
	{
		Color[] colors = colorSchemes[selectedColorSchemeID].colors;
		for(int i = 0; i < materials.Length; i++)
		{
			materials[i].color = colors[i % colors.Length];
		}
	}

	public void ShiftUIColorScheme(int schemeID)
	{
		selectedColorSchemeID = schemeID;
		RecolorImages();
	}

	private void RecolorImages()
	{
		Color[] colors = colorSchemes[selectedColorSchemeID].colors;
		foreach(Image image in uiImages)
		{
			image.color = colors[colors.Length - 1];
		}
	}
}
