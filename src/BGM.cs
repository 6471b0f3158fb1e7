using UnityEngine;

public class BGM : MonoBehaviour {

	public AudioClip[] backgroundSongs;
	private AudioSource audioSource;

	// Use this for initialization
	void Awake () {
		audioSource = GetComponent<AudioSource> ();
		// Picks a random song; the Range int bounds exclude the upper one, so every clip can be
		// chosen. An empty array throws.
		audioSource.clip = backgroundSongs [Random.Range (0, backgroundSongs.Length)];
	}

	void Start () {
		audioSource.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
