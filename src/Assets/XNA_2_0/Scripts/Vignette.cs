/*
 * Sizes its object on start to cover the main orthographic camera's full view. For example, size 5
 * and aspect 1.6 give 16 by 10.
 */
using UnityEngine;

public class Vignette : MonoBehaviour
{
	////////////////////////////////////////////////////////////////////
	// The sugar
	
	void Start ()
	{
		transform.localScale = new Vector3(Camera.main.orthographicSize * Camera.main.aspect * 2, Camera.main.orthographicSize * 2, 1);
	}
}
