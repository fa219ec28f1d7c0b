/*
 * Drives one round of the maze game, or the menu. On a play scene it grows a random maze, places
 * the goals, the player and enemies, then opens a mask transition; on the menu it opens the
 * transition and blinks the instructions. Win and Lose each end the round once, set the static
 * difficulty and run TransitionOut, which reloads the Play scene, so static values outlive each
 * reload. Other scripts reach it through currentInstance, and enemies only act while the static
 * deltaTime equals 1, which Generate sets once the level is built.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DinoGame : MonoBehaviour {

	public bool menu;
    public static DinoGame currentInstance;
    /// <summary>
    /// Static, so it survives the reload done by TransitionOut; Win adds one, Lose resets it to 1,
    /// and Generate uses it for enemy counts.
    /// </summary>
    public static int difficulty = 1;
    /// <summary>
    /// Enemy.Update only runs its behaviour while this is exactly 1; any other value freezes every
    /// enemy in place.
    /// </summary>
    public static float deltaTime;

    //Game flags.
    public bool gameOver;

    //Controls.
    private PlayerControl playerControl;
    
    //Sounds.
    public AudioClip bounce, kick, begin, win, lose;
    public AudioSource music;

    //Screen shake.
    private float shakeAmount;
    /// <summary>
    /// Base offset added every frame to the camera's resting position (0, 0, -10) before any shake
    /// is applied.
    /// </summary>
    public Vector3 cameraPos;

    //Effects.
    public Transform largeMask, smallMask;
    public AnimationCurve blend;
    public Transform title;
    private SpriteRenderer titleArt;
    public Sprite[] titleSprites;
    public SpriteRenderer tens, ones;
    private SpriteRenderer high;
    public Sprite[] digits;
    public static int highScore;

    //Maze tiles.
    public Transform floor, wall;
    public Transform playerGoal, enemyGoal;
    public Transform player;
    public Transform[] enemies;
	
	// Use this for initialization
	void Start () {

        //This needs to be passed around.
        currentInstance = this;

        //Generate the maze.
        if(!menu) StartCoroutine("Generate");
		else
		{
			StartCoroutine("TransitionIn");
			StartCoroutine("Instructions");
		}

        //Get sprite renderer for title.
        if(!menu) titleArt = title.GetComponent<SpriteRenderer>();

    }
	
	// Update is called once per frame
	void Update () {

        //Camera shake.
        transform.localPosition = new Vector3(0f, 0f, -10f) + cameraPos;
        // The position is rebuilt from the base each frame, so a shake never accumulates drift; it
        // ends once shakeAmount drops to zero.
        if (shakeAmount > 0f) transform.localPosition += Random.insideUnitSphere * shakeAmount;
        // Decays at one unit per second, so a shake of 0.15 lasts about 0.15 seconds. The value
        // keeps falling below zero, so any later positive ShakeScreen call wins.
        shakeAmount -= 1f * Time.deltaTime;

        //Restart.
        if (Input.GetKeyDown(KeyCode.R)) Lose();

		//Quit.
		if (Input.GetKeyDown (KeyCode.Escape)) Application.Quit ();

		//Start game.
		if (menu && Input.GetKeyDown (KeyCode.Space)) 
		{
			// Lose below also plays its own sound; on the menu it skips the title sprite and goes
			// straight to TransitionOut, which loads Play.
			if(!gameOver) PlaySound(begin, 0.625f);
			Lose();
		}

        //Update UI.
        if(!menu && !gameOver && playerControl)
        {
            // Shows the number of rounds won: difficulty 13 gives temp 12, so ones shows digits[2]
            // and tens digits[1]. digits needs ten sprites.
            int temp = difficulty - 1;
            int o = temp % 10;
            int t = (temp % 100) / 10;
            ones.sprite = digits[o];
            tens.sprite = digits[t];
        }

        //Beep boop parenting.
        if (!menu && playerControl)
        {
            // The counter follows the player's head each frame instead of being parented to it.
            ones.transform.position = new Vector3(0.5f, 4f, -5f) + playerControl.head.position;
            tens.transform.position = new Vector3(-0.5f, 4f, -5f) + playerControl.head.position;
        }
	
	}

    public static float Aim2D (Vector2 aimTo, Vector3 aimFrom)
    {
        // Puts the target at z -10 and builds a rotation whose forward points from the target
        // toward aimFrom, with world forward as the up hint; the z angle plus 90 degrees is
        // returned.
        Vector3 target = new Vector3(aimTo.x, aimTo.y, -10f);
        Quaternion rot = Quaternion.LookRotation(aimFrom - target, Vector3.forward);
        float z = rot.eulerAngles.z + 90f;
        return z;
    }

    public static void PlaySound(AudioClip sound, float volume)
    {
        // Loudness is set by distance rather than by the source's volume: 1 places the clip at the
        // camera, 0.625 places it 3.75 units behind, so distance attenuation can soften it.
        AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position + new Vector3(0f, 0f, -10f + (volume * 10f)));
    }

    public void ShakeScreen (float amount)
    {
        // Keeps the stronger of the current and requested shake, so a weak shake never cuts a
        // strong one short.
        if (amount > shakeAmount) shakeAmount = amount;
    }

    public void Win ()
    {
        // The gameOver guard makes Win and Lose fire once per scene, so only one transition and
        // one sound run.
        if (!gameOver)
        {
            difficulty++;
            gameOver = true;
            titleArt.sprite = titleSprites[0];
            StartCoroutine("TransitionOut");
            PlaySound(win, 1f);
        }
    }

    public void Lose ()
    {
        if (!gameOver)
        {
            difficulty = 1;
            gameOver = true;
            if(!menu) titleArt.sprite = titleSprites[1];
            StartCoroutine("TransitionOut");
            PlaySound(lose, 1f);
        }
    }

    private IEnumerator Generate ()
    {
        // Random.Range with ints excludes the maximum, so the maze grows through 11 to 14 carving
        // steps. At least one object tagged Wall must exist at start.
        int size = Random.Range(11, 15);
        while (size > 0)
        {
            //Find a random wall and remove it.
            GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
            int wallIndex = Random.Range(0, walls.Length);
            Vector2 wallPos = walls[wallIndex].transform.position;
            Vector2 pos = wallPos;
            Destroy(walls[wallIndex]);
            Instantiate(floor, pos + new Vector2(0f, -0.5f), Quaternion.identity);

            //Generate walls around new floor.
            pos = wallPos + new Vector2(0f, 3f);
            // A zero-distance CircleCast acts as an overlap test: a wall is added 3 units away
            // only if that spot holds neither terrain nor floor.
            if (!Physics2D.CircleCast(pos, 0.5f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Terrain")) && !Physics2D.CircleCast(pos, 0.5f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor"))) Instantiate(wall, pos, Quaternion.identity);
            pos = wallPos + new Vector2(0f, -3f);
            if (!Physics2D.CircleCast(pos, 0.5f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Terrain")) && !Physics2D.CircleCast(pos, 0.5f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor"))) Instantiate(wall, pos, Quaternion.identity);
            pos = wallPos + new Vector2(3f, 0f);
            if (!Physics2D.CircleCast(pos, 0.5f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Terrain")) && !Physics2D.CircleCast(pos, 0.5f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor"))) Instantiate(wall, pos, Quaternion.identity);
            pos = wallPos + new Vector2(-3f, 0f);
            if (!Physics2D.CircleCast(pos, 0.5f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Terrain")) && !Physics2D.CircleCast(pos, 0.5f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor"))) Instantiate(wall, pos, Quaternion.identity);

            // Pausing between steps lets the maze grow visibly over frames.
            yield return new WaitForSeconds(0.05f);
            size--;
        }

        //Destroy useless cover.
        GameObject[] tileCovers = GameObject.FindGameObjectsWithTag("Tile Cover");
        foreach (GameObject obj in tileCovers)
        {
            // Removes every cover that overlaps a floor tile within 0.25 units.
            if (Physics2D.CircleCast(obj.transform.position, 0.25f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor"))) Destroy(obj);
        }

        //Find the leftmost and rightmost floors to place goals.
        GameObject[] floors = GameObject.FindGameObjectsWithTag("Floor");
        Vector2 goalPos = Vector2.zero;
        foreach (GameObject obj in floors)
        {
            // Starting from zero means only floors left of the origin qualify; if none exist the
            // enemy goal stays at the origin.
            if (obj.transform.position.x < goalPos.x) goalPos = obj.transform.position;
        }
        Instantiate(enemyGoal, goalPos, Quaternion.identity);

        goalPos = Vector2.zero;
        foreach (GameObject obj in floors)
        {
            if (obj.transform.position.x > goalPos.x) goalPos = obj.transform.position;
        }
        Instantiate(playerGoal, goalPos, Quaternion.identity);
        // The player starts one unit left of its own goal; goalPos keeps this value for the enemy
        // spacing checks below.
        Instantiate(player, goalPos + new Vector2(-1, 0), Quaternion.identity);

        //Get controls.
        playerControl = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();

        //Attach the title to the player's head.
        title.parent = playerControl.head;
        title.localPosition = new Vector3(0f, 10f, 0f);

        //Get masks.
        largeMask = GameObject.Find("Mask").transform;
        smallMask = GameObject.Find("Small Mask").transform;

        //Generate enemies.
        for (int i = (difficulty / 2) + 2; i > 0; i--)
        {
            Vector2 pos = Vector2.zero;
            // Retries forever until a sample lands on floor more than 6 units from the player
            // goal; setting j to -5 ends the loop.
            for (int j = 1; j > 0; j++)
            {
                // Samples integer grid points with x from -11 to 11 and y from -5 to 5.
                pos = new Vector2(Random.Range(-11, 12), Random.Range(-5, 6));
                if (Physics2D.CircleCast(pos, 0.25f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor")) && Vector2.Distance(goalPos, pos) > 6f) j = -5;
            }
            Instantiate(enemies[0], pos, Quaternion.identity);
        }

        //Generate enemies.
        for (int i = difficulty / 2; i > 0; i--)
        {
            Vector2 pos = Vector2.zero;
            for (int j = 1; j > 0; j++)
            {
                pos = new Vector2(Random.Range(-11, 12), Random.Range(-5, 6));
                if (Physics2D.CircleCast(pos, 0.25f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor")) && Vector2.Distance(goalPos, pos) > 6f) j = -5;
            }
            Instantiate(enemies[1], pos, Quaternion.identity);
        }

        //Generate enemies.
        for (int i = (difficulty / 2) - 1; i > 0; i--)
        {
            Vector2 pos = Vector2.zero;
            for (int j = 1; j > 0; j++)
            {
                pos = new Vector2(Random.Range(-11, 12), Random.Range(-5, 6));
                if (Physics2D.CircleCast(pos, 0.25f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor")) && Vector2.Distance(goalPos, pos) > 6f) j = -5;
            }
            Instantiate(enemies[2], pos, Quaternion.identity);
        }

        // Unfreezes the enemies only after the whole level, player included, exists.
        deltaTime = 1f;
        StartCoroutine("TransitionIn");
    }

    private IEnumerator TransitionIn ()
    {
        float time = 0f;
        while (time < 1f)
        {
            time += Time.deltaTime;
            // Both masks grow from zero along the blend curve while the music fades in with the
            // same curve.
            largeMask.localScale = Vector3.Lerp(Vector3.zero, new Vector3(12f, 12f, 1f), blend.Evaluate(time));
            smallMask.localScale = Vector3.Lerp(Vector3.zero, new Vector3(11f, 11f, 1f), blend.Evaluate(time));
            music.volume = blend.Evaluate(time);

            // The clamp ends the loop; the final frame may already have evaluated the curve just
            // past 1.
            if (time > 1f) time = 1f;
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator TransitionOut ()
    {
        float titleTime = 1f;
        if (!menu) 
        {
            while (titleTime > 0f)
            {
                titleTime -= Time.deltaTime;
                // In a play scene the title first slides from 2 + 6 × blend(1) down to 2 + 6 ×
                // blend(0) over one second, then holds for half a second.
                title.localPosition = new Vector3(0f, 2f + (blend.Evaluate(titleTime) * 6f), -5f);

                if (titleTime < 0f) titleTime = 0f;
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(0.5f);
        }
        float time = 1f;
        while (time > 0f)
        {
            time -= Time.deltaTime;
            largeMask.localScale = Vector3.Lerp(Vector3.zero, new Vector3(12f, 12f, 1f), blend.Evaluate(time));
            smallMask.localScale = Vector3.Lerp(Vector3.zero, new Vector3(11f, 11f, 1f), blend.Evaluate(time));
            music.volume = blend.Evaluate(time);
            // titleTime is already 0 here, so the title holds its final spot while the masks
            // close.
            if(!menu) title.localPosition = new Vector3(0f, 2f + (blend.Evaluate(titleTime) * 6f), -5f);

            if (time < 0f) time = 0f;
            yield return new WaitForEndOfFrame();
        }

        // Reloading the scene restarts DinoGame, which reads the updated static difficulty.
        SceneManager.LoadScene("Play");
    }
	
	private IEnumerator Instructions ()
	{
        Text instructions = GameObject.Find("Instructions").GetComponent<Text>();
		for(int i = 0; i < 100; i--)
		{
			yield return new WaitForSeconds(0.75f);
			// Toggles the instructions' visibility every 0.75 seconds.
			instructions.enabled = !instructions.enabled;
		}
	}
}
