/*
 * Scrolls a material's texture sideways over time. Each physics step sets the offset of
 * textureName to (Time.time × verticalScrollSpeed, 0.3) while the renderer is enabled.
 */
using UnityEngine;

public class foamflowscript : MonoBehaviour {

	public int materialIndex = 0;
	public string textureName = "_MainTex";
	public string textureName2 = "_BumpMap";
	public float verticalScrollSpeed = 0F;
	public float horizontalScrollSpeed = 0F;
	private Vector2 uvOffset = Vector2.zero;
	private Vector2 uvOffset2 = Vector2.zero;

	void FixedUpdate () {
		float u = Time.time * verticalScrollSpeed;
		uvOffset = new Vector2(u,0.3f);
		if(GetComponent<Renderer>().enabled)
		{
// materialIndex must be a valid index into the renderer's materials array.
GetComponent<Renderer>().materials[materialIndex].SetTextureOffset(textureName, uvOffset);
		}
	}
}
