/*
 * Swaps the face material's main texture to the faceTexs entry chosen by index.
 */
using UnityEngine;

public class AnimatorFaceChange : MonoBehaviour {

	public Material faceMaterial;
	public Texture[] faceTexs;


	public void SetFace(int index)
	{
		faceMaterial.mainTexture = faceTexs[index];
	}

}
