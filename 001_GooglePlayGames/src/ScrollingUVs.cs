/*
 * Scrolls a material's texture: each LateUpdate adds uvAnimationRate times the frame time to
 * uvOffset, applying it only while the Renderer is enabled.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{

	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
	public string textureName = "_MainTex";

	Vector2 uvOffset = Vector2.zero;

	void LateUpdate()
	{
		uvOffset += (uvAnimationRate * Time.deltaTime);
		if (GetComponent<Renderer>().enabled)
		{
			GetComponent<Renderer>().materials[materialIndex].SetTextureOffset(textureName, uvOffset);
		}
	}
}
