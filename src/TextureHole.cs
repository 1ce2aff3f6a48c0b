/*
 * Draws this Image through a material that cuts a hole out of backTex using a mask texture. Start
 * picks the mask: the first child's sprite when that child is named Hole, otherwise a generated
 * circle. It then builds the material and passes the hole's position and size as fractions of the
 * Image's size. Update repeats this whenever the hole moves or resizes, and OnDestroy frees the
 * material.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TextureHole : MonoBehaviour {
	
	public Vector2 holeSize = new Vector2(100f, 100f);
	public Vector2 holePos = new Vector2(100f, 100f);
	[SerializeField]private Shader holeShader = null;
	public RectTransform holeObj;
	[SerializeField]private Texture2D holeTex = null;
	[SerializeField]private Texture backTex = null;
	private Vector2 old_holeSize = new Vector2(0f, 0f);
	private Vector2 old_holePos = new Vector2(0f, 0f);
	private Material mat = null;
	private Image img = null;
	
	void Start()
	{
		if (holeObj == null && transform.childCount > 0)
		{	
			holeObj = transform.GetChild(0).GetComponent<RectTransform>();
			if (holeObj.name !=  "Hole") holeObj = null;
			else 
			{ 
				var holeImage = holeObj.GetComponent<Image>();
				if (holeImage != null && holeImage.sprite != null) holeTex = holeImage.sprite.texture;
			}
		}
		if (holeTex == null)
		{
			 // The generated mask is 256 by 256, clear within 120 pixels of the center (128, 128)
			 // and white elsewhere; Apply(false, true) uploads it and drops the CPU-side copy.
			 holeTex = new Texture2D(256, 256, TextureFormat.ARGB32, false);
		 	Vector2 center = new Vector2(holeTex.width/2, holeTex.height/2);
		 	for (int y = 0; y < holeTex.height; ++y)
		 	{
				for (int x = 0; x < holeTex.width; ++x)
				{
					if (Vector2.Distance(new Vector2(x, y), center) < 120.0f)	holeTex.SetPixel(x, y, Color.clear);
					else holeTex.SetPixel(x, y, Color.white);
				}
		 	}
		 	holeTex.wrapMode = TextureWrapMode.Clamp;
		 	holeTex.Apply(false, true);
		}
		
        img = GetComponent<Image>();
        Vector2 backSize = img.rectTransform.rect.size;
	  	mat = new Material(holeShader);
        mat.SetTexture("_Tex", backTex);
	  	mat.SetTexture("_MaskTex", holeTex);
	  	img.sprite = null;
	  	img.material = mat;
	  	
	  	
	  	
	  	if (holeObj != null)
	  	{
	  		Vector2 sizeBack = img.rectTransform.rect.size;
	  		// The corner is the parent size times anchorMin, plus anchoredPosition, minus
	  		// sizeDelta times pivot; this is the hole's lower-left point in this rect when both
	  		// anchors coincide. For example, an 800x600 back with centered anchors and pivot,
	  		// position 0 and size 100 gives (350, 250).
	  		Vector2 holeCorner = new Vector2(sizeBack.x * holeObj.anchorMin.x, sizeBack.y * holeObj.anchorMin.y) 
	  											+ holeObj.anchoredPosition 
	  											- new Vector2(holeObj.sizeDelta.x * holeObj.pivot.x, holeObj.sizeDelta.y * holeObj.pivot.y);
			holePos = holeCorner;
			holeSize = holeObj.sizeDelta;
	  	}
	  	
	    // The values are fractions of the back size; the example above gives 0.4375, about 0.4167,
	    // 0.125 and about 0.1667. Without holeObj, the inspector values of holePos and holeSize
	    // are used in the same pixel units.
	    mat.SetFloat("_mPosX", holePos.x/backSize.x);
	    mat.SetFloat("_mPosY", holePos.y/backSize.y);
	    mat.SetFloat("_mW", holeSize.x/backSize.x);
	    mat.SetFloat("_mH", holeSize.y/backSize.y);
	}
	
    void Update()
    {
    	if (holeObj != null)
	  	{
	  		Vector2 sizeBack = img.rectTransform.rect.size;
	  		Vector2 holeCorner = new Vector2(sizeBack.x * holeObj.anchorMin.x, sizeBack.y * holeObj.anchorMin.y) 
	  											+ holeObj.anchoredPosition 
	  											- new Vector2(holeObj.sizeDelta.x * holeObj.pivot.x, holeObj.sizeDelta.y * holeObj.pivot.y);
			holePos = holeCorner;
			holeSize = holeObj.sizeDelta;
	  	}
    	// Only a change in the hole triggers a refresh; a change in the Image's own size alone
    	// does not.
    	if (old_holeSize != holeSize ||
    		old_holePos != holePos)
	  	{
	  		old_holeSize = holeSize;
	  		old_holePos = holePos;
	  		
	  		Vector2 backSize = img.rectTransform.rect.size;
	  		mat.SetFloat("_mPosX", holePos.x/backSize.x);
		    mat.SetFloat("_mPosY", holePos.y/backSize.y);
		    mat.SetFloat("_mW", holeSize.x/backSize.x);
		    mat.SetFloat("_mH", holeSize.y/backSize.y);
	  	}
    }
	
    void OnDestroy()
    {
    	// The material is created in Start, so it is destroyed here.
    	Destroy(mat);

    }
}
