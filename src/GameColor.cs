/*
 * Wraps one Color in a serializable class, so arrays of them show in the Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class GameColor
{
	public Color color;
}
