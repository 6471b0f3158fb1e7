/*
 * Plays a landing animation: the sprite starts 45 larger on x and y and fully transparent. Over 90
 * frames it spins, shrinks back by 0.5 per frame (45 in total) and fades in, then spawns
 * thisParticle once.
 */
using UnityEngine;

public class Snowflake : MonoBehaviour {
	private SpriteRenderer thisSprite;
	private Color thisColor;
	public ParticleSystem thisParticle;
	private bool landed = false;
	private int animationTimer = 90;
	// Use this for initialization
	void Start () {
		transform.localScale = new Vector3(transform.localScale.x+45, transform.localScale.y+45, 1);
		thisSprite = GetComponent<SpriteRenderer>();
		thisColor = thisSprite.color;
		thisColor.a = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// Applied before this frame's change, so the sprite shows the previous frame's alpha.
		thisSprite.color = thisColor;
		if (animationTimer > 0) {
			transform.eulerAngles += new Vector3(0, 0, 2);
			transform.localScale -= new Vector3(0.5f, 0.5f, 0);
			thisColor.a += 0.02f;
			animationTimer --;
		}
		else {
			if (!landed) {
				Instantiate(thisParticle, transform.position, Quaternion.identity);
				landed = true;
			}
		}
	}
}
