/*
 * Moves one enemy according to its id: a Slime bounces along an axis, a Goblin chases the player's
 * head, and a Cyclops chases the player's body but halts near it. Each frame it reads DinoGame's
 * static deltaTime and currentInstance; while deltaTime is not 1 it stops, pauses its animation
 * and rerolls a reaction delay. When the head trigger touches it, it kicks the head toward the
 * Finish goal, sets the player's headMovement, plays a sound and shakes the screen.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

    public string id;

    private PlayerControl player;
    private Transform goal;

    //Nav vars.
    public float speed;
    /// <summary>
    /// movement is the desired velocity from the behaviour; target is the last chase point, where a
    /// zero vector means none.
    /// </summary>
    private Vector2 movement, target;
    private float reactionTime;

    //Phys vars.
    private Vector2 velocity;

    //Animator vars.
    public float kickStrength;
    private float kickTime;
    private float dustTime;
    public Transform dust;
    public bool spawnsDust;
    public SpriteRenderer rend;
    public Animator anim;
    public Rigidbody2D phys;
    private Transform aim;
    
	// Use this for initialization
	void Start () {

        //Get components.
        rend = gameObject.GetComponent<SpriteRenderer>();
        anim = gameObject.GetComponent<Animator>();
        phys = gameObject.GetComponent<Rigidbody2D>();
        // The first child is rotated with LookAt to turn a target into a facing direction.
        aim = transform.GetChild(0);

        //Get players.
        player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
        goal = GameObject.FindWithTag("Finish").transform;

        //Set-up start movement of slime.
        if (id == "Slime")
        {
            // Picks one of four axis directions at full speed, each with equal chance.
            if (Random.Range(0, 2) > 0)
            {
                if (Random.Range(0, 2) > 0)
                {
                    movement = new Vector2(speed, 0f);
                }
                else
                {
                    movement = new Vector2(-speed, 0f);
                }
            }
            else
            {
                if (Random.Range(0, 2) > 0)
                {
                    movement = new Vector2(0f, speed);
                }
                else
                {
                    movement = new Vector2(0f, -speed);
                }
            }
        }
	
	}
	
	// Update is called once per frame
	void Update () {

        if (DinoGame.deltaTime == 1f)
        {
            //Physics.
            phys.velocity = velocity;

            //Animations.
            anim.speed = 1f;

            //Move if game is still on.
            if (!DinoGame.currentInstance.gameOver)
            {
                if (id == "Slime") Slime();
                if (id == "Goblin") Goblin();
                if (id == "Cyclops") Cyclops();
            }
            else
            {
                movement = Vector2.zero;
            }

            //Move.
            phys.velocity = Vector2.Lerp(phys.velocity, movement, 5f * Time.deltaTime);
            velocity = phys.velocity;

            //Look towards movement.
            if (movement.x > 0f) rend.flipX = false;
            // With zero horizontal movement the sprite keeps its last facing.
            if (movement.x < 0f) rend.flipX = true;

            //Animate kick and dust for dust-making enemies.
            kickTime -= 1f * Time.deltaTime;
            if (kickTime > 0f)
            {
                // State names are built from id, so the Animator needs Kick, Run and Idle states
                // prefixed with it.
                anim.Play(id + "_Kick");
            }
            else if (movement.magnitude > 0.5f)
            {
                anim.Play(id + "_Run");
                dustTime -= 1f * Time.deltaTime;
                if (dustTime < 0f && spawnsDust)
                {
                    Instantiate(dust, transform.position - new Vector3(0f, 0.375f, 0f), Quaternion.identity);
                    // While running, dust-making enemies leave a puff every 0.125 seconds.
                    dustTime = 0.125f;
                }
            }
            else
            {
                anim.Play(id + "_Idle");
            }
        }
        else
        {
            phys.velocity = Vector2.zero;
            // Rerolled every frozen frame, so once play resumes a chaser waits 0.5 to 1.25 seconds
            // before reacting.
            reactionTime = Random.Range(0.5f, 1.25f);
            anim.speed = 0f;
        }
	}

    private void Slime ()
    {
        // movement divided by speed is a unit axis vector, so the probe sits one unit ahead;
        // hitting terrain or another character reverses the direction.
        if (Physics2D.CircleCast(transform.position + new Vector3(movement.x / speed, movement.y / speed, 0f), 0.125f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Terrain")) || Physics2D.CircleCast(transform.position + new Vector3(movement.x / speed, movement.y / speed, 0f), 0.125f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Character")))
        {
            movement.x = -movement.x;
            movement.y = -movement.y;
        }
    }

    private void Goblin ()
    {
        reactionTime -= 1f * Time.deltaTime;
        // Acquires the head only with clear terrain line of sight, within 6 units, after the
        // reaction delay; the target is kept after sight is lost.
        if (!Physics2D.Linecast(transform.position, player.head.position, 1 << LayerMask.NameToLayer("Terrain")) && Vector2.Distance(transform.position, player.head.position) < 6f && reactionTime < 0f) target = player.head.position;
        // While the delay is still running the goblin targets itself and so stands still.
        if (reactionTime > 0f) target = transform.position;
        if (target.magnitude > 0f && Vector2.Distance(transform.position, target) > 0.25f)
        {
            aim.LookAt(target);
            // LookAt sets the child's forward toward the target; only its x and y become the
            // movement.
            movement = aim.forward * speed;
        }
        else
        {
            movement = Vector2.zero;
        }
    }

    private void Cyclops()
    {
        reactionTime -= 1f * Time.deltaTime;
        if (!Physics2D.Linecast(transform.position, player.transform.position, 1 << LayerMask.NameToLayer("Terrain")) && Vector2.Distance(transform.position, player.transform.position) < 6f && reactionTime < 0f) target = player.transform.position;
        // Halts once within 1.25 units of the player's body.
        if (Vector2.Distance(transform.position, player.transform.position) < 1.25) target = transform.position;
        if (target.magnitude > 0f && Vector2.Distance(transform.position, target) > 0.25f)
        {
            aim.LookAt(target);
            movement = aim.forward * speed;
        }
        else
        {
            movement = Vector2.zero;
        }
    }

    private void OnTriggerEnter2D (Collider2D other)
    {
        if(other.tag == "Head")
        {
            // The kick always sends the head toward the Finish-tagged goal, at kickStrength, and
            // plays the kick animation for half a second.
            aim.LookAt(goal);
            player.headMovement = aim.forward * kickStrength;
            kickTime = 0.5f;
            DinoGame.PlaySound(DinoGame.currentInstance.kick, 1f);
            DinoGame.currentInstance.ShakeScreen(0.15f);
        }
    }
}
