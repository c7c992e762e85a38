/*
 * Groups a screen rectangle, a text string and a color as one value.
 */
using UnityEngine;

public struct DebugTextInfo
{
	public Rect rect;
	public string text;
	public Color color;
}
