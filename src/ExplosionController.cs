/*
 * Keeps one scene-wide pool of particle systems, made in Awake, and plays them in turn at
 * requested positions. After every system has been used, the oldest is cleared and moved, so at
 * most poolSize bursts show at once.
 */
using UnityEngine;

public class ExplosionController : MonoBehaviour {

	public GameObject particleSystemPrefab;
	public int poolSize;
	
	private ParticleSystem[] pSystems;
	private int index;
	
	private static ExplosionController instance;
	
	private void Awake () {
		if(instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		pSystems = new ParticleSystem[poolSize];
		for(int i = 0; i < poolSize; i++) {
			GameObject particleSystem = Instantiate(particleSystemPrefab) as GameObject;
			pSystems[i] = particleSystem.GetComponent<ParticleSystem>();
		}
	}
	
	public static void ExplodeAt(Vector3 position) {
		instance.Explode(position);
	}
	
	private void Explode(Vector3 position) {
		pSystems[index].Clear();
		pSystems[index].transform.position = position;
		pSystems[index].Play();
		
		index++;
		if(index >= poolSize)
			index = 0;
	}
}
