/*
 * Sizes a shadow from how far its caster has risen since Start or the last Reposition. The caster
 * is shadowCaster, or the parent when none is set. Each frame adds the caster's vertical movement
 * to height and rescales.
 */
using UnityEngine;

public class ScalingShadow : MonoBehaviour {
	public GameObject shadowCaster = null;
	public bool debug = false;
	public float zeroHeightScale = 0.5f;
	public float scalePerMeter = 0.3f;
	public float maxScale;
	
	private Vector3 savedShadowCasterPosition = new Vector3();

	private Transform shadowCasterTransform {
		get {
			if(shadowCaster == null) 
				return transform.parent.transform;
			else
				return shadowCaster.transform;
		}
	}

	private float height = 0f;
	
	public void Start(){
		savedShadowCasterPosition = shadowCasterTransform.position;
	}
	
	public void Update() 
	{
		// Height builds up from per-frame deltas rather than from an absolute position.
		var hDelta = shadowCasterTransform.position.y - savedShadowCasterPosition.y; 
		height += hDelta;
		savedShadowCasterPosition =shadowCasterTransform.position;
        Rescale();
	}

	public void Reposition() 
	{
		savedShadowCasterPosition =shadowCasterTransform.position;
		height = 0f; 
		Rescale();
	}

	private void Rescale()
	{
        // With zeroHeightScale 0.5 and scalePerMeter 0.3, a rise of 1 m gives 0.2, and a rise of
        // 1.67 m or more gives 0. A caster below its start point grows the shadow.
        var scale = zeroHeightScale - height  * scalePerMeter;
		if(scale < 0f){
			scale = 0f;
		}
		// A maxScale of zero or less applies no upper limit.
		if(maxScale > 0f && scale > maxScale){
			scale = maxScale;
		}
		transform.localScale = new Vector3(scale,scale,1f);
	}
}
