/*
 * Runs a side-scrolling player controller while hp is above zero: it reads arrow keys for
 * horizontal speed, uses line casts between pairs of child transforms to find walls, floor, slopes
 * and ceiling, and keeps a vertical speed that jumps, falls and clamps. It then moves along its
 * own local axes, flips the sprite and picks run, idle, jump or fall animations, spawning dust on
 * landing, jumping and running.
 */
using UnityEngine;

public class PlatformerControl : MonoBehaviour {
	
	public int hp;
	private Transform aimGuide;
	private bool grounded;
	public float speed;
	private Vector2 movement;
	/// <summary>
	/// Holds vertical speed, not a constant: positive rises, negative falls.
	/// </summary>
	private float gravity;
	/// <summary>
	/// Each cast uses a pair of points: wall 0–1 left and 2–3 right, floor 0–1 ground and 2–3
	/// slope, ceiling 0–1.
	/// </summary>
	public Transform[] wallColliders, floorColliders, ceilingColliders;
	private bool left;
    private Animator anim;
    private SpriteRenderer rend;

    //Effects.
    public Transform dust;
    private float dustCooldown;
	
	// Use this for initialization
	void Start () {

        //Get components.
        anim = gameObject.GetComponent<Animator>();
        rend = gameObject.GetComponent<SpriteRenderer>();

    }
	
	// Update is called once per frame
	void Update () {

        //Only perform movement if not dead.
        if (hp > 0)
        {

            //Prepare movement.
            movement = Vector2.zero;

            //Check for input.
            if (Input.GetKey(KeyCode.LeftArrow))
            {

                //Move left unless a wall blocks.
                if (!Physics2D.Linecast(wallColliders[0].position, wallColliders[1].position, 1 << LayerMask.NameToLayer("Terrain"))) movement.x -= speed;

            }
            // Holding both arrows cancels out to zero horizontal movement.
            if (Input.GetKey(KeyCode.RightArrow))
            {

                //Move right unless a wall blocks.
                if (!Physics2D.Linecast(wallColliders[2].position, wallColliders[3].position, 1 << LayerMask.NameToLayer("Terrain"))) movement.x += speed;

            }

            //Reset grounded.
            if (Physics2D.Linecast(floorColliders[0].position, floorColliders[1].position, 1 << LayerMask.NameToLayer("Terrain")))
            {
                // Three puffs spawn only on the first grounded frame after being airborne.
                if (!grounded)
                {
                    Instantiate(dust, transform.position + new Vector3(0f, -0.425f, 0f), Quaternion.identity);
                    Instantiate(dust, transform.position + new Vector3(0f, -0.425f, 0f), Quaternion.identity);
                    Instantiate(dust, transform.position + new Vector3(0f, -0.425f, 0f), Quaternion.identity);
                }
                grounded = true;
            }
            else
            {
                grounded = false;
            }

            //Check for slopes, make sure to always be on them.
            if (Physics2D.Linecast(floorColliders[2].position, floorColliders[3].position, 1 << LayerMask.NameToLayer("Terrain"))) transform.position += 0.5f * transform.up * Time.deltaTime;

            //Ceiling.
            if (Physics2D.Linecast(ceilingColliders[0].position, ceilingColliders[1].position, 1 << LayerMask.NameToLayer("Terrain")))
            {
                // Hitting a ceiling cancels only upward speed, so a falling player is unaffected.
                if (gravity > 0f) gravity = 0f;
            }

            //Control gravity.
            if (grounded)
            {
                gravity = 0f;
                if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Z))
                {
                    // Jumps at 5.5, which becomes 8.25 units per second after the 1.5 factor
                    // below.
                    gravity = 5.5f;
                    Instantiate(dust, transform.position + new Vector3(0f, -0.425f, 0f), Quaternion.identity);
                    Instantiate(dust, transform.position + new Vector3(0f, -0.425f, 0f), Quaternion.identity);
                    Instantiate(dust, transform.position + new Vector3(0f, -0.425f, 0f), Quaternion.identity);
                }
            }
            else
            {
                gravity -= 10f * Time.deltaTime;
                // Falling speed decreases by 10 per second down to -5, so the fastest fall is 7.5
                // units per second.
                if (gravity < -5f) gravity = -5f;
            }

            //Prepare motion.
            movement.y = (gravity) * 1.5f;

            //Move on X and Y axes.
            transform.position += movement.x * transform.right * Time.deltaTime;
            // Moving along local right and up means a rotated player moves in its own frame.
            transform.position += movement.y * transform.up * Time.deltaTime;

            //Swap direction.
            if (movement.x > 0f) left = false;
            if (movement.x < 0f) left = true;
            rend.flipX = left;

            //Animate.
            if (grounded)
            {
                if (movement.x != 0f)
                {
                    anim.Play("Player_Run");
                    dustCooldown -= 1f * Time.deltaTime;
                    if (dustCooldown < 0f)
                    {
                        dustCooldown = 0.15f;
                        Instantiate(dust, transform.position + new Vector3(0f, -0.425f, 0f), Quaternion.identity);
                    }
                }
                else
                {
                    anim.Play("Player_Idle");
                }
            }
            else
            {
                // Zeroing the cooldown in the air makes the first running frame after landing
                // spawn dust at once.
                dustCooldown = 0f;
                if (gravity < 0f)
                {
                    anim.Play("Player_Fall");
                }
                else
                {
                    anim.Play("Player_Jump");
                }
            }
        }

	}
}
