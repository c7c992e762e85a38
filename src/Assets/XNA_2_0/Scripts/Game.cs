/*
 * Runs one round of a shooter whose enemies evolve. It creates the player and a starting enemy
 * population, keeps a pool of the highest-generation enemy templates, and refills the field from
 * that pool when enemies run low. SpawnActor builds actors either from per-generation attribute
 * ranges or by crossing two parents with random mutation. SpawnEnemy wraps a copy of an actor in
 * an Enemy and counts it alive, and each enemy's destruction event lowers that count and adds
 * score. Escape saves the best score, destroys all actors, projectiles and this game, and
 * reactivates the Shell found in Awake.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
	// Singleton
	public static Game s_instance = null;					//< Singleton object
	
	public int		m_initialSpeciesCount;					//< Number of species in the beginning
	public int		m_initialEnemyCount;					//< Number of enemies in the beginning (divided by species)
	public Actor[]	m_actorPrefabs;							//< List of possible actors
	
	public int		m_mutationsPerGeneration;				//< Number of genetic mutations a child can have
	public int		m_repopulateFloor;						//< # of enemies at which to re-fill
	public int		m_repopulateCeiling;					//< # of enemies when re-filling
	public int		m_mateCeiling;							//< # of enemies at which to stop breeding
	
	// Player
	public Player	m_playerPrefab;							//< Player prefab
	private Player	m_player;								//< Player instance

	// Enemy
	private int		m_numEnemiesAlive = 0;					//< Number of alive enemies
	/// <summary>
	/// Parked copies of the highest-generation templates seen, one slot per starting species, each
	/// with a distinct genetic signature. Update draws refill enemies from this pool.
	/// </summary>
	private Actor[]	m_bestActorTemplates;					//< Top individuals
	
	// FX
	public GameObject m_actorDeathFX;						//< FX to play when an actor dies
	/// <summary>
	/// Set on Escape or application quit so that destruction callbacks stop changing the count and
	/// score.
	/// </summary>
	private bool m_isQuitting = false;						//< Whether the game is quitting
	
	/// <summary>
	/// Returns whether the game is quitting
	/// </summary>
	public bool IsQuitting { get { return m_isQuitting; } }

	// UI
	private Shell	m_shell;								//< Shell to return to when exiting
	private int		m_score = 0;							//< Current score
	/// <summary>
	/// Highest generation of any enemy spawned so far. It also scales the points given per kill.
	/// </summary>
	private int		m_maxGeneration;						//< Current maximum generation
	public GUISkin	m_guiSkin;								//< Visual skin for GUI
	
	// Attributes
	public AttributeRange	MoveSpeed;
	public AttributeRange	MoveErrorAngle;
	public AttributeRange	MoveTime;
	public AttributeRange	MoveWaitTime;
	public AttributeRange	MoveBlendTime;
	public AttributeRange	RotateSpeed;

	public AttributeRange	BulletDamage;
	public AttributeRange	BulletSpeed;
	public AttributeRange	BulletsAtOnce;
	public AttributeRange	ShotsPerSec;
	public AttributeRange	ShotsInBurst;
	public AttributeRange	BurstWaitTime;
	public AttributeRange	AimDistributionAngle;
	
	public AttributeRange	MaxHealth;
	public AttributeRange	InvulnerableTime;
	
	public AttributeRange	MateInterval;
	public AttributeRange	NumOffspring;
	
	private void Awake()
	{
		// Slot count equals the starting species count. The array is sized here because Awake runs
		// before OnEnable fills it.
		m_bestActorTemplates = new Actor[m_initialSpeciesCount];
		// This must run while the Shell is still active, since FindObjectOfType skips inactive
		// objects.
		m_shell = FindObjectOfType(typeof(Shell)) as Shell;
	}
	
	public static Game GetInstance()
	{
		// Unity's bool test is false for a destroyed object, so a stale reference is looked up
		// again.
		if(s_instance)
		{
			return s_instance;
		}
		else
		{
			s_instance = FindObjectOfType(typeof(Game)) as Game;
			return s_instance;
		}
	}
	
	/// <summary>
	/// Returns current maximum generation
	/// </summary>
	public int GetMaxGeneration()
	{
		return m_maxGeneration;
	}
	
	/// <summary>
	/// Returns number of enemies alive
	/// </summary>
	public int GetNumEnemiesAlive()
	{
		return m_numEnemiesAlive;
	}
	
	/// <summary>
	/// Returns spawn position for enemies
	/// </summary>
	public Vector3 GetOffscreenSpawnPoint()
	{
		// Orthographic size is half the view height, so these are half-extents. For example, size
		// 10 and aspect 1.6 give width 16 and height 10.
		float width = Camera.main.orthographicSize * Camera.main.aspect;
		float height = Camera.main.orthographicSize;

		// Picks a top/bottom or left/right edge with even odds and places the point 25% beyond it.
		// With the numbers above, z = ±12.5 or x = ±20.
		if(Random.Range(0, 100) < 50)
		{
			return new Vector3(Random.Range(-width, width), 0.0f, Mathf.Sign(Random.Range(-1.0f, 1.0f)) * height * 1.25f);
		}
		else
		{
			return new Vector3(Mathf.Sign(Random.Range(-1.0f, 1.0f)) * width * 1.25f, 0.0f, Random.Range(-height, height));
		}
	}
	
	void OnApplicationQuit()
	{
		m_isQuitting = true;
	}
	
	void OnEnemyDestroyed()
	{
		// Skipped while quitting, so the mass destroy on Escape or shutdown does not alter the
		// count or score.
		if(m_isQuitting) return;
		
		--m_numEnemiesAlive;
		// Each kill is worth the highest generation reached, not the victim's, times 100. At
		// generation 3 every kill gives 300.
		m_score += m_maxGeneration * 100;
	}

	void OnEnable()
	{
		m_score = 0;
		m_maxGeneration = 1;
		
		// Create player
		m_player = Instantiate(m_playerPrefab) as Player;

		// Create initial population
		for(int i = 0; i < m_initialSpeciesCount; i++)
		{
			Actor template = SpawnActor(1, Vector3.zero);
			// Integer division spreads enemies evenly per species, so 10 enemies over 3 species
			// spawns 3 each, 9 in all. The template itself is destroyed afterwards; SpawnEnemy
			// instantiates its own copies of it.
			for(int j = 0; j < m_initialEnemyCount / m_initialSpeciesCount; j++)
			{
				SpawnEnemy(template, GetOffscreenSpawnPoint());
			}
			Destroy(template.gameObject);
		}
		
	}
	
	void OnGUI()
	{
		GUI.skin = m_guiSkin;
		
		// Generation and score
		int _margin = 40;
		GUILayout.BeginArea(new Rect(Screen.width - 400, _margin, 400 - _margin, 50));
		GUILayout.Label("GENERATION: " + m_maxGeneration.ToString(), m_guiSkin.GetStyle("label-right"));
		GUILayout.EndArea();
		GUILayout.BeginArea(new Rect(Screen.width - 400, _margin + 50, 400 - _margin, 50));
		GUILayout.Label("SCORE: " + m_score.ToString(), m_guiSkin.GetStyle("label-right"));
		GUILayout.EndArea();
		
		// Health bar / game over
		GUI.Label(new Rect(_margin, Screen.height - _margin - 50, 400, 50), "HEALTH");
		// The previous GUI tint is saved and restored so that only the background box is darkened.
		Color color = GUI.color;
		GUI.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
		GUI.Box(new Rect(_margin, Screen.height - _margin - 16, 400, 16), string.Empty, m_guiSkin.GetStyle("healthbar-back"));
		GUI.color = color;
		float healthPercent = m_player.GetHealthPercent();
		if(healthPercent > 0.0f)
		{
			// The fill width scales the 400-pixel bar, so 0.5 health draws 200 pixels.
			GUI.Box(new Rect(_margin, Screen.height - _margin - 16, (int)(400 * healthPercent), 16), string.Empty, m_guiSkin.GetStyle("healthbar-fill"));
		}
		// The game-over text appears once the Player object has been destroyed.
		if(!m_player)
		{
			GUI.Label(new Rect(Screen.width / 4, Screen.height / 2, Screen.width / 2, Screen.height / 2), "GAME OVER\n[Escape] Main Menu", m_guiSkin.GetStyle("body-text-center"));
		}
		
		// Resets to the default skin so that other OnGUI code does not inherit this one.
		GUI.skin = null;
	}
	
	/// <param name="generation"> Generation to spawn </param>
	/// <param name="position"> Position to spawn at </param>
	/// <returns> Valid actor </returns>
	public Actor SpawnActor(int generation, Vector3 position)
	{
		// Create actor
		Actor actor = Instantiate(m_actorPrefabs[Random.Range(0, m_actorPrefabs.Length)]) as Actor;
		actor.transform.position = position;
		
		// Initialize actor attributes
		actor.MoveSpeed = MoveSpeed.GetValue(generation);
		actor.MoveErrorAngle = MoveErrorAngle.GetValue(generation);
		actor.MoveTime = MoveTime.GetValue(generation);
		actor.MoveWaitTime = MoveWaitTime.GetValue(generation);
		actor.MoveBlendTime = MoveBlendTime.GetValue(generation);
		actor.RotateSpeed = RotateSpeed.GetValue(generation);
		
		actor.BulletDamage = (int)BulletDamage.GetValue(generation);
		actor.BulletSpeed = BulletSpeed.GetValue(generation);
		actor.BulletsAtOnce = BulletsAtOnce.GetValue(generation);
		actor.ShotsPerSec = ShotsPerSec.GetValue(generation);
		actor.ShotsInBurst = (int)ShotsInBurst.GetValue(generation);
		actor.BurstWaitTime = BurstWaitTime.GetValue(generation);
		actor.AimDistributionAngle = AimDistributionAngle.GetValue(generation);
		
		actor.MaxHealth = (int)MaxHealth.GetValue(generation);
		actor.InvulnerableTime = InvulnerableTime.GetValue(generation);
		
		actor.MateInterval = MateInterval.GetValue(generation);
		actor.NumOffspring = (int)NumOffspring.GetValue(generation);

		// Initialize visual attributes
		ColorHSV hsv = new ColorHSV(Random.Range(0.0f, 360.0f), Random.Range(0.25f, 0.75f), 1.0f);
		// Colour is random, with hue anywhere on 0–360 and saturation 0.25–0.75 at full value. The
		// signature below, 0 to 32767, is what SpawnEnemy compares to keep duplicates out of the
		// template pool.
		actor.Color = hsv.ToColor();
		
		// Initialize genetic signature
		actor.GeneticSignature = Random.Range(0, 32768);
		
		return actor;
	}
	
	/// <param name="father"> Parent 1 </param>
	/// <param name="mother"> Parent 2 </param>
	/// <param name="position"> Position to spawn at </param>
	/// <returns> Valid actor </returns>
	public Actor SpawnActor(Actor father, Actor mother, Vector3 position)
	{
		// A child is one generation past its older parent, so parents of generation 3 and 5 give
		// 6.
		int generation = Mathf.Max(father.Generation, mother.Generation) + 1;

		// Create actor
		Actor actor = Instantiate(m_actorPrefabs[Random.Range(0, m_actorPrefabs.Length)]) as Actor;
		actor.transform.position = position;
		
		// Initialize generation
		actor.Generation = generation;

		// Initialize actor attributes
		actor.MoveSpeed			= Random.Range(0, 100) < 50 ? father.MoveSpeed : mother.MoveSpeed;
		// Each gene comes from the father or the mother with even odds, since the integer Range
		// excludes 100.
		actor.MoveErrorAngle	= Random.Range(0, 100) < 50 ? father.MoveErrorAngle : mother.MoveErrorAngle;
		actor.MoveTime			= Random.Range(0, 100) < 50 ? father.MoveTime : mother.MoveTime;
		actor.MoveWaitTime		= Random.Range(0, 100) < 50 ? father.MoveWaitTime : mother.MoveWaitTime;
		actor.MoveBlendTime		= Random.Range(0, 100) < 50 ? father.MoveBlendTime : mother.MoveBlendTime;
		actor.RotateSpeed		= Random.Range(0, 100) < 50 ? father.RotateSpeed : mother.RotateSpeed;
		
		actor.BulletDamage		= Random.Range(0, 100) < 50 ? father.BulletDamage : mother.BulletDamage;
		actor.BulletSpeed		= Random.Range(0, 100) < 50 ? father.BulletSpeed : mother.BulletSpeed;
		actor.BulletsAtOnce		= Random.Range(0, 100) < 50 ? father.BulletsAtOnce : mother.BulletsAtOnce;
		actor.ShotsPerSec		= Random.Range(0, 100) < 50 ? father.ShotsPerSec : mother.ShotsPerSec;
		actor.ShotsInBurst		= Random.Range(0, 100) < 50 ? father.ShotsInBurst : mother.ShotsInBurst;
		actor.BurstWaitTime		= Random.Range(0, 100) < 50 ? father.BurstWaitTime : mother.BurstWaitTime;
		actor.AimDistributionAngle = Random.Range(0, 100) < 50 ? father.AimDistributionAngle : mother.AimDistributionAngle;
		
		actor.MaxHealth			= Random.Range(0, 100) < 50 ? father.MaxHealth : mother.MaxHealth;
		actor.InvulnerableTime	= Random.Range(0, 100) < 50 ? father.InvulnerableTime : mother.InvulnerableTime;
		
		actor.MateInterval		= Random.Range(0, 100) < 50 ? father.MateInterval : mother.MateInterval;
		actor.NumOffspring		= Random.Range(0, 100) < 50 ? father.NumOffspring : mother.NumOffspring;

		// Initialize visual attributes
		ColorHSV hsv = new ColorHSV(Random.Range(0.0f, 360.0f), Random.Range(0.25f, 0.75f), 1.0f);
		// Colour is rerolled here rather than taken from either parent.
		actor.Color = hsv.ToColor();
		
		// Initialize genetic signature
		actor.GeneticSignature = Random.Range(0, 32768);
		
		// Each mutation redraws one of 17 genes, or the colour, from the ranges for the new
		// generation. The same slot can be hit more than once, so there may be fewer distinct
		// changes than m_mutationsPerGeneration.
		for(int i = 0; i < m_mutationsPerGeneration; i++)
		{
			// The integer Range excludes 18, giving cases 0–17 with equal odds.
			switch(Random.Range(0, 18))
			{
			case 0: actor.MoveSpeed = MoveSpeed.GetValue(generation); break;
			case 1: actor.MoveErrorAngle = MoveErrorAngle.GetValue(generation); break;
			case 2: actor.MoveTime = MoveTime.GetValue(generation); break;
			case 3: actor.MoveWaitTime = MoveWaitTime.GetValue(generation); break;
			case 4: actor.MoveBlendTime = MoveBlendTime.GetValue(generation); break;
			case 5: actor.RotateSpeed = RotateSpeed.GetValue(generation); break;
			case 6: actor.BulletDamage = (int)BulletDamage.GetValue(generation); break;
			case 7: actor.BulletSpeed = BulletSpeed.GetValue(generation); break;
			case 8: actor.BulletsAtOnce = BulletsAtOnce.GetValue(generation); break;
			case 9: actor.ShotsPerSec = ShotsPerSec.GetValue(generation); break;
			case 10: actor.ShotsInBurst = (int)ShotsInBurst.GetValue(generation); break;
			case 11: actor.BurstWaitTime = BurstWaitTime.GetValue(generation); break;
			case 12: actor.AimDistributionAngle = AimDistributionAngle.GetValue(generation); break;
			case 13: actor.MaxHealth = (int)MaxHealth.GetValue(generation); break;
			case 14: actor.InvulnerableTime = InvulnerableTime.GetValue(generation); break;
			case 15: actor.MateInterval = MateInterval.GetValue(generation); break;
			case 16: actor.NumOffspring = (int)NumOffspring.GetValue(generation); break;
			case 17: actor.Color = new ColorHSV(Random.Range(0.0f, 360.0f), Random.Range(0.25f, 0.75f), 1.0f).ToColor(); break;
			}
		}

		return actor;
	}
	
	/// <param name="template"> Actor to replicate </param>
	/// <param name="position"> Position to spawn at </param>
	/// <returns> Valid enemy </returns>
	public Enemy SpawnEnemy(Actor template, Vector3 position)
	{
		// Doesn't do much, really, but keep highest-scoring solutions
		if(!template) return null;
			
		// Create enemy, transform and link to actor
		GameObject enemyObject = new GameObject("Enemy");
		// The Enemy lives on a new empty object and drives a separately instantiated copy of the
		// template.
		Enemy enemy = enemyObject.AddComponent<Enemy>();
		Actor actor = Instantiate(template) as Actor;
		enemy.SetActor(actor);
		enemy.m_actor.transform.position = position;
		// This death callback is what lowers the live count incremented below.
		actor.OnDestroyed += OnEnemyDestroyed;
		
		m_numEnemiesAlive++;

		// Find new member to be cherished
		for(int i = 0; i < m_bestActorTemplates.Length; i++)
		{
			// Takes the first slot that is empty or holds a lower generation. For example, with
			// slots at generation 2 and 4, a generation-3 template replaces slot 0.
			if(!m_bestActorTemplates[i] || template.Generation > m_bestActorTemplates[i].Generation)
			{
				bool unique = true;
				// The uniqueness test does not depend on i, so a template whose signature already
				// sits in any slot ends up stored nowhere.
				for(int j = 0; j < m_bestActorTemplates.Length; j++)
				{
					unique &= m_bestActorTemplates[j] != null ?
						m_bestActorTemplates[j].GeneticSignature != template.GeneticSignature :
						true;
				}
				if(!unique) continue;
				
				if(m_bestActorTemplates[i])
				{
					Destroy(m_bestActorTemplates[i].gameObject);
				}
				// The pool keeps its own copy, so it stays independent of the passed template and
				// of the live enemy.
				m_bestActorTemplates[i] = Instantiate(template) as Actor;
				m_bestActorTemplates[i].transform.position = new Vector3(0.0f, 100.0f, 0.0f);
				break;
			}
		}

		// Tracks the highest generation ever spawned; this value never decreases.
		m_maxGeneration = Mathf.Max(m_maxGeneration, actor.Generation);
		return enemy;
	}
	
	void Update()
	{
		// Escape to return to shell
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Set before destroying actors so that their destruction callbacks leave the count and
			// score untouched.
			m_isQuitting = true;
			// Stores the larger of the saved and current score under BestScore, which Shell reads
			// when it is re-enabled.
			PlayerPrefs.SetInt("BestScore", Mathf.Max(PlayerPrefs.GetInt("BestScore", 0), m_score));
			
			Actor[] actors = FindObjectsOfType(typeof(Actor)) as Actor[];
			for(int i = 0; i < actors.Length; i++)
			{
				Destroy(actors[i].gameObject);
			}
			Projectile[] projectiles = FindObjectsOfType(typeof(Projectile)) as Projectile[];
			for(int i = 0; i < projectiles.Length; i++)
			{
				Destroy(projectiles[i].gameObject);
			}
			
			Destroy(gameObject);
			// Destroy takes effect at the end of the frame, so this line still runs and hands
			// control back to the shell.
			m_shell.gameObject.active = true;
		}
		
		// Spawn more actors if needed
		if(m_numEnemiesAlive < m_repopulateFloor)
		{
			// Refills up to the ceiling in one frame. For example, floor 5, ceiling 20 and 4 alive
			// spawns 16. A pick that lands on an empty slot returns null and adds nothing.
			int needed = m_repopulateCeiling - m_numEnemiesAlive;
			for(int i = 0; i < needed; i++)
			{
				Actor template = m_bestActorTemplates[Random.Range(0, m_bestActorTemplates.Length)];
				SpawnEnemy(template, GetOffscreenSpawnPoint());
			}
		}
	}
}
