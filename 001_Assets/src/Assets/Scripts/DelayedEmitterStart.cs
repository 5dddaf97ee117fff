using UnityEngine;

public class DelayedEmitterStart : MonoBehaviour
{
	public float delay;

	private ParticleEmitter emitter;

	private void Awake()
	{
		emitter = (ParticleEmitter) GetComponent(typeof(ParticleEmitter));
		emitter.emit = false;
	}

	public void OnEnable()
	{
		// prevents accessing a null reference. Happens in starterTribeInit when using the level up screen.
		if (emitter == null)
			return;

		emitter.emit = false;
		Invoke("StartEmitter", delay);
	}

	private void StartEmitter()
	{
		// prevents accessing a null reference. Happens briefly on Setup Tribes during free scouting in tutorial on device.
		if (emitter == null)
			return;

		emitter.emit = true;
	}
}
