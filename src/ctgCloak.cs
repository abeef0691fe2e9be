/*
 * Makes a ship invisible or phased by switching the materials on its mesh renderers. Initialize
 * caches the renderers and makes working copies of the regular material and the cloak material,
 * and the per-frame code changes only those copies. EffectOn puts the cloak copy on every
 * renderer. HandleUpdate then either fades a Cloak down to the cloak material's own alpha and back
 * up during cool-down, or, for the other types, grows the texture tiling and reverts as soon as
 * the cool-down starts.
 */
using UnityEngine;

public class ctgCloak : ctgShipComponent {
	
	public enum CloakType {
		Cloak,
		Phase,
		Invisible
	}
	
	public CloakType cloakType;
	
	private Material regularMaterial;
	private Material regularMaterialCopy;
	public Material cloakMaterial;
	private Material cloakMaterialCopy;
	
	private MeshRenderer[] meshes;
	
	private bool usingCloakMaterial;
	
	/// <summary>
	/// cloakMaterialAlpha is the lowest alpha a Cloak fades to, read from the cloak material in
	/// Initialize. tempAlpha is the current fade value.
	/// </summary>
	private float cloakMaterialAlpha = 1.0f;
	private float tempAlpha = 1.0f;
	
	private float texAnimate = 1.0f;
	
	public override void Initialize() {
		
		LoadBasics();
		
		termRange = string.Empty;
		termStrength = "time";
	
		meshes = FindMeshes();
		// The first renderer's material stands in for the whole model when the regular look is
		// restored.
		regularMaterial = meshes[0].material;
		regularMaterialCopy = new Material(regularMaterial);
		
		cloakMaterialCopy = new Material(cloakMaterial);
		
		if (cloakType == CloakType.Cloak) {
			// The Cloak type keeps the ship's own texture on the cloak material, so the ship
			// appears faded rather than replaced.
			cloakMaterialCopy.mainTexture = regularMaterialCopy.mainTexture;
			cloakMaterialAlpha = cloakMaterialCopy.color.a;
			if (parentInterface != null) {
				parentInterface.cloakText = "Cloaked";
			}
		} else {
			if (parentInterface != null) {
				parentInterface.cloakText = "Phased";
			}
		}
		
		initialized = true;
	}
	
	private MeshRenderer[] FindMeshes() {
		MeshRenderer[] myMRs = GetComponentsInChildren<MeshRenderer>();
		// When no renderers sit under this object, they are searched for under the model transform
		// instead.
		if (myMRs != null && myMRs.Length > 0) {
			return myMRs;
		}
		Transform t = FindModel();
		return t.GetComponentsInChildren<MeshRenderer>();
	}
	
	public override void HandleUpdate() {
		base.HandleUpdate();
		if (cloakType == CloakType.Cloak) {
			HandleCloak();
		} else {
			HandlePhase();
		}
		
	}
	
	private void HandlePhase() {
		if (effectTimeLeft > 0) {
			// Tiling grows by 0.5 per second, so after 2 seconds the scale is 2.0 and the texture
			// repeats twice as often.
			texAnimate = texAnimate+0.5f*Time.deltaTime;
			
			cloakMaterialCopy.mainTextureScale = new Vector2(texAnimate,texAnimate);
		}
		
		// The flag makes this switch back happen only once per cool-down.
		if (coolDownLeft > 0 && usingCloakMaterial) {
			SwitchToMaterial(regularMaterialCopy);
			usingCloakMaterial = false;
		}
	}
	
	private void HandleCloak() {
		
		if (effectTimeLeft > 0) {
			// Fades at 1 per second down to the floor. With a floor of 0.3, the floor is reached
			// after 0.7 seconds.
			tempAlpha = Mathf.Clamp(tempAlpha - Time.deltaTime, cloakMaterialAlpha,1.0f);
			cloakMaterialCopy.color = new Color(1.0f,1.0f,1.0f,tempAlpha);
		}
		
		if (coolDownLeft > 0) {
			// The upper bound of 1.3 lets tempAlpha pass 1, and that extra 0.3 is used to brighten
			// the restored hull. At 1.5 per second, going from 0.3 to 1.3 takes about 0.67
			// seconds.
			tempAlpha = Mathf.Clamp(tempAlpha + 1.5f*Time.deltaTime,cloakMaterialAlpha,1.3f);
			
			if (tempAlpha <= 1.0f) {
				cloakMaterialCopy.color = new Color(1.0f,1.0f,1.0f,tempAlpha);
			}
			// Once fully opaque, the regular copy goes back on, starting as dark grey.
			if (tempAlpha >= 1.0f && usingCloakMaterial) {
				
				regularMaterialCopy.color = new Color(0.2f,0.2f,0.2f,1.0f);
				
				for (int m = 0; m < meshes.Length; m++) {
					if (meshes != null && meshes[m] != null) {
						meshes[m].material = regularMaterialCopy;
					}
				}
				usingCloakMaterial = false;
			}
			if (!usingCloakMaterial) {
				
				// tempAlpha minus 0.8 maps the range 1.0 to 1.3 onto a grey of 0.2 to 0.5.
				regularMaterialCopy.color = new Color(tempAlpha-0.8f,tempAlpha-0.8f,tempAlpha-0.8f,1.0f);
				
			}
		}
	}
	
	public override void EffectOn() {
		base.EffectOn();
		// Resets the fade and the tiling, so each activation starts from opaque and tiling 1.
		texAnimate = 1.0f;
		tempAlpha = 1.0f;
		if (cloakType == CloakType.Cloak) {
			// Resets to opaque white, because the previous fade left a lower alpha.
			cloakMaterialCopy.color = Color.white;
		}
		SwitchToMaterial(cloakMaterialCopy);
		usingCloakMaterial = true;
	}
	
	private void SwitchToMaterial(Material mat) {
		for (int m = 0; m < meshes.Length; m++) {
			if (meshes != null && meshes[m] != null) {
				meshes[m].material = mat;
			}
		}
	}
}
