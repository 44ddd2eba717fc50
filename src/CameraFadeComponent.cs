/*
 * Draws a full-screen quad after the camera renders, using the fade material and a color whose
 * alpha comes from currentAlpha. RGB stays at the default zero, and nothing is drawn when alpha is
 * zero.
 */
using System;
using UnityEngine;

public sealed class CameraFadeComponent : MonoBehaviour
{
	[SerializeField]
	Material fadeMaterial;
	[NonSerialized]
	Color color;
	[NonSerialized]
	public float currentAlpha;

	void OnPostRender()
	{
		if (currentAlpha != 0)
		{
			color.a = currentAlpha;
			fadeMaterial.color = color;
			fadeMaterial.SetPass(0);

			GL.PushMatrix();
			GL.LoadOrtho();
			GL.Color(color);
			GL.Begin(GL.QUADS);
			GL.Vertex3(0, 0, 1);
			GL.Vertex3(0, 1, 1);
			GL.Vertex3(1, 1, 1);
			GL.Vertex3(1, 0, 1);
			GL.End();
			GL.PopMatrix();
		}
	}
}
