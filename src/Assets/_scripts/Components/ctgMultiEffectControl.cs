/// <summary>
/// Ship component that, when its effect turns on, can first ask the parent ship's shield to
/// modulate. It then either sends the configured data string through the parent interface or spawns
/// the multi-effect prefab at the current mount, never both. Initialize runs LoadBasics before
/// marking the component initialized.
/// </summary>
public class ctgMultiEffectControl : ctgShipComponent
{
	public UnityEngine.GameObject multiEffectResource;
	
	public bool effectDoesShieldModulate;
	
	public string dataTosend = string.Empty;
	
	// Use this for initialization
	public override void Initialize()
	{
		LoadBasics();
		
		initialized = true;
	}
	
	// Update is called once per frame
	public override void HandleUpdate()
	{
		base.HandleUpdate();
		
		if(effectTimeLeft > 0){
		
		}
	}
	
	public void DoShieldModulate()
	{
		ctgShield shieldToModulate = parentInterface.GetTheShield();
		
		// A ship with no shield just skips the modulation.
		if(shieldToModulate == null){
			return;
		}
		
		shieldToModulate.ModulateShield(false);
	}	
	
	public override void EffectOn()
	{
		base.EffectOn();
		
		//do the shield modulate
		if (effectDoesShieldModulate)
		{
			DoShieldModulate();
		}
		
		// A non-empty dataTosend ends EffectOn once it is sent, so no multi-effect object is
		// spawned.
		if(dataTosend != string.Empty)
		{			
			parentInterface.SendData(dataTosend);
			return;
		}
		
			if (multiEffectResource == null)
			{
				return;
			}
			
			UnityEngine.GameObject mv = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(multiEffectResource, currentMountTransform.position, currentMountTransform.rotation);
			// The prefab needs a ctgMultiEffect component; without one the spawned object is left
			// unconfigured.
			ctgMultiEffect me = mv.GetComponent<ctgMultiEffect>();
			
			if(me == null){
				return;
			}
			
			me.SetMultiEffect(parentInterface, range);
		
	}
	
	public override void EffectOff()
	{
		base.EffectOff();
	}
}
