/*
 * Spawns a spinning, pushed particle at a random angle, then scales it along a curve over its
 * normalised age from 0 to 1 and destroys it once its life runs out.
 */
using UnityEngine;

public class Particle : MonoBehaviour {

	private Rigidbody2D phys;
	public AnimationCurve scale;
	public float lifeTime;
	private float maxLife;
	public float force;
	public float spin;
	
	// Use this for initialization
	void Start () {
		phys = gameObject.GetComponent<Rigidbody2D>();
		maxLife = lifeTime;
		transform.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
		phys.AddForce(transform.up * force * 10);
		phys.AddTorque(Random.Range (-spin, spin) * 10);
	}
	
	// Update is called once per frame
	void Update () {

        //Time alive.
        lifeTime -= 1f * Time.deltaTime;
        if (lifeTime < 0f) Destroy(gameObject);

        //Change scale.
        transform.localScale = new Vector3(scale.Evaluate(1f - (lifeTime / maxLife)), scale.Evaluate(1f - (lifeTime / maxLife)), 1f);

	}
}
