/*
 * Runs a player body under keyboard control and a separate head object that gets kicked and
 * bounces around the level. In normal play, Update eases the Rigidbody2D velocity toward the input
 * direction and picks the kick, run or idle animation. Touching a trigger tagged "Head" switches
 * to aiming, which zeroes DinoGame.deltaTime, stops the body and shows an arrow until Space
 * launches the head. Every frame the head's velocity decays, the head moves scaled by
 * DinoGame.deltaTime, the camera eases toward it, and casts against the Win, Lose and Terrain
 * layers call Win, call Lose or reflect the head.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    public float speed;
    public float kickStrength;

    /// <summary>
    /// Set by OnTriggerEnter2D and cleared by Space; it chooses which branch of Update runs.
    /// </summary>
    bool aimingKick;

    public Transform head;
    /// <summary>
    /// Head velocity in units per second: set by a kick, then decayed and reflected every frame.
    /// </summary>
    public Vector2 headMovement;
    
    SpriteRenderer headRend;
    Animator headAnim;

    Transform arrow;
    public Sprite[] arrowSprites;
    SpriteRenderer arrowRend;

    /// <summary>
    /// kickTime holds how long the kick animation still plays, and dustTime holds the time left
    /// until the next dust puff while running; both are in seconds.
    /// </summary>
    float kickTime, dustTime;

    public Transform dust;
    public SpriteRenderer rend;
    public Animator anim;

    public Rigidbody2D phys;

    void Start()
    {
        rend = gameObject.GetComponent<SpriteRenderer>();
        anim = gameObject.GetComponent<Animator>();
        phys = gameObject.GetComponent<Rigidbody2D>();

        // Detaching the head lets it move in world space on its own, so body motion no longer
        // carries it.
        head.parent = null;
        headRend = head.GetComponent<SpriteRenderer>();
        headAnim = head.GetComponent<Animator>();

        arrow = transform.GetChild(0);
        arrowRend = arrow.GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // The body animation follows the game's time scale, so it freezes while aiming sets that
        // scale to 0.
        anim.speed = DinoGame.deltaTime;

        if (!aimingKick)
        {
            arrowRend.enabled = false;

            Vector2 direction = Vector2.zero;
            
            if (!DinoGame.currentInstance.gameOver) {
                if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) {
                    direction.y += speed;
                }
                
                if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) {
                    direction.y -= speed;
                }
                
                if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
                    direction.x -= speed;
                }
                
                if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
                    direction.x += speed;
                }

                // Holding W and D gives (speed, speed), whose length is speed·√2, so the vector is
                // scaled back to length speed.
                if (direction.magnitude > speed) {
                    direction *= speed / direction.magnitude;
                }
            }

            // A blend factor of 5·deltaTime (about 0.083 at 60 fps) smooths acceleration; with no
            // input or after game over, velocity eases toward zero.
            direction = Vector2.Lerp(phys.velocity, direction, 5f * Time.deltaTime);

            phys.velocity = direction;

            // Facing changes only on nonzero x, so moving straight up or down keeps the last
            // facing.
            if (direction.x > 0) {
                rend.flipX = false;
            }

            if (direction.x < 0) {
                rend.flipX = true;
            }

            kickTime -= 1 * Time.deltaTime;

            // For 0.5 s after a kick, the kick animation takes priority over run and idle.
            if (kickTime > 0) {
                anim.Play("Player_Kick");
            } else if (direction.magnitude > 0.5f) {
                anim.Play("Player_Run");
                dustTime -= 1 * Time.deltaTime;

                // While running, a dust puff appears every 0.125 s, 0.375 units below the body.
                if (dustTime < 0) {
                    Instantiate(dust, transform.position - new Vector3(0, 0.375f, 0), Quaternion.identity);
                    dustTime = 0.125f;
                }
            } else {
                anim.Play("Player_Idle");
            }
        } 
        else 
        {
            // Zeroing the shared time scale stops head movement and the body animation until the
            // kick is released.
            DinoGame.deltaTime = 0f;

            phys.velocity = Vector2.zero;

            arrowRend.enabled = true;

            Vector2 direction = Vector2.zero;
            
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) {
                direction.y ++;
            }
            
            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) {
                direction.y--;
            }
            
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
                direction.x--;
            }
            
            if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
                direction.x++;
            }

            // Normalizing makes the kick speed equal kickStrength in diagonal directions too.
            if (direction.magnitude > 1f) {
                direction *= 1f/direction.magnitude;
            }

            if (direction.magnitude == 0) {
                arrowRend.enabled = false;
            }

            float angle = DinoGame.Aim2D(new Vector3(direction.x, direction.y, 0) + transform.position, transform.position);

            // The angle snaps to the nearest 45° step and is offset by 2 to index the arrow
            // sprites, so the array must cover every index this yields.
            arrowRend.sprite = arrowSprites[Mathf.RoundToInt(angle / 45) - 2];

            if (Input.GetKeyDown(KeyCode.Space)) {
                aimingKick = false;

                // With no key held, direction is zero, so the head is released with no velocity.
                headMovement = direction * kickStrength;

                kickTime = 0.5f;

                DinoGame.currentInstance.ShakeScreen(0.15f);
                DinoGame.PlaySound(DinoGame.currentInstance.kick, 1f);

                DinoGame.deltaTime = 1f;
            }
        }

        // Speed drops by 0.875 units/s each second whatever the direction: a speed of 7 stops in 8
        // s if nothing bounces.
        headMovement = Vector2.MoveTowards(headMovement, Vector2.zero, 0.875f * Time.deltaTime);

        head.position += new Vector3(headMovement.x * Time.deltaTime, headMovement.y * Time.deltaTime, 0) * DinoGame.deltaTime;

        DinoGame.currentInstance.cameraPos = Vector3.Lerp(DinoGame.currentInstance.cameraPos, head.position, 3 * Time.deltaTime);

        // A cast with zero distance acts as an overlap test within a radius of 0.25 around the
        // head.
        if (Physics2D.CircleCast(head.position, 0.25f, Vector2.zero, 0, 1 << LayerMask.NameToLayer("Win"))) {
            DinoGame.currentInstance.Win();
        }

        if (Physics2D.CircleCast(head.position, 0.25f, Vector2.zero, 0, 1 << LayerMask.NameToLayer("Lose"))) {
            DinoGame.currentInstance.Lose();
        }

        // Each of the four edge checks probes a 0.2-wide segment 0.25 from the head centre, and
        // only on the side the head moves toward. A hit reverses that component and cuts speed by
        // 0.25: (3, 4) becomes (3, −4), with its length going from 5 to 4.75.
        if (headMovement.y > 0 && Physics2D.Linecast(head.position + new Vector3(0.1f, 0.25f, 0), head.position + new Vector3(-0.1f, 0.25f, 0), 1 << LayerMask.NameToLayer("Terrain"))) {
            headMovement.y = -headMovement.y;
            headMovement = Vector2.MoveTowards(headMovement, Vector2.zero, 0.25f);

            DinoGame.currentInstance.ShakeScreen(0.075f);
            DinoGame.PlaySound(DinoGame.currentInstance.bounce, 1f);

            Instantiate(dust, head.position, Quaternion.identity);
            Instantiate(dust, head.position, Quaternion.identity);
        }

        if (headMovement.y < 0 && Physics2D.Linecast(head.position + new Vector3(0.1f, -0.25f, 0), head.position + new Vector3(-0.1f, -0.25f, 0), 1 << LayerMask.NameToLayer("Terrain"))) {
            headMovement.y = -headMovement.y;
            headMovement = Vector2.MoveTowards(headMovement, Vector2.zero, 0.25f);
            
            DinoGame.currentInstance.ShakeScreen(0.075f);
            DinoGame.PlaySound(DinoGame.currentInstance.bounce, 1f);

            Instantiate(dust, head.position, Quaternion.identity);
            Instantiate(dust, head.position, Quaternion.identity);
        }

        if (headMovement.x > 0 && Physics2D.Linecast(head.position + new Vector3(0.25f, 0.1f, 0), head.position + new Vector3(0.25f, -0.1f, 0), 1 << LayerMask.NameToLayer("Terrain"))) {
            headMovement.x = -headMovement.x;
            headMovement = Vector2.MoveTowards(headMovement, Vector2.zero, 0.25f);
            
            DinoGame.currentInstance.ShakeScreen(0.075f);
            DinoGame.PlaySound(DinoGame.currentInstance.bounce, 1f);

            Instantiate(dust, head.position, Quaternion.identity);
            Instantiate(dust, head.position, Quaternion.identity);
        }

        if (headMovement.x < 0 && Physics2D.Linecast(head.position + new Vector3(-0.25f, 0.1f, 0), head.position + new Vector3(-0.25f, -0.1f, 0), 1 << LayerMask.NameToLayer("Terrain"))) {
            headMovement.x = -headMovement.x;
            headMovement = Vector2.MoveTowards(headMovement, Vector2.zero, 0.25f);

            DinoGame.currentInstance.ShakeScreen(0.075f);
            DinoGame.PlaySound(DinoGame.currentInstance.bounce, 1f);

            Instantiate(dust, head.position, Quaternion.identity);
            Instantiate(dust, head.position, Quaternion.identity);
        }

        if (headMovement.x > 0) {
            headRend.flipX = false;
        }

        if (headMovement.x < 0) {
            headRend.flipX = true;
        }

        if (!aimingKick) {
            // Head animation speed scales with head speed: at 5 units/s it plays at 1.5.
            headAnim.speed = (headMovement.magnitude / 5) * 1.5f;
        } else {
            headAnim.speed = 0;
        }
    }

    /// <summary>
    /// Entering any trigger tagged "Head" starts the aiming phase.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Head") {
            aimingKick = true;
        }
    }
}
