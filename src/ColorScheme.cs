using System;
using UnityEngine;

[Serializable]
public class ColorScheme
{
	// Colors of the three face pairs, then of the UI
	public Color[] colors;
}
