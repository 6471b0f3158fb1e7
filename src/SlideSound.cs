using UnityEngine;

public class SlideSound : MonoBehaviour {
    public float speed;
    public int volumeVariable;
    private Rigidbody rb;
    private AudioSource audioSource;


	// Use this for initialization
	void Start () {
        rb = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
        speed = rb.velocity.magnitude;
        // Integer division is avoided because speed is float; volumeVariable of 0 makes the volume
        // infinite.
        float newVolume = speed / volumeVariable;
        // Each frame moves 5 percent toward the target volume, smoothing sudden speed changes.
        audioSource.volume = (audioSource.volume* 0.95f) + newVolume * 0.05f;
	}
}
