using UnityEngine;

/// <summary>
/// Represents the body of the player or of an enemy: it moves, shoots, takes hits and carries the genes
/// </summary>
[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Repulsor))]
public class Actor : MonoBehaviour
{
	public delegate void ActorEvent();				//< Signature of the actor events
	public event ActorEvent OnDamaged;				//< Raised when the actor takes damage
	public event ActorEvent OnDestroyed;			//< Raised when the actor is destroyed
	
	// Genes
	public int		Generation = 1;					//< Generation the actor belongs to
	public int		GeneticSignature;				//< Tells individuals apart
	
	// Movement
	public float	MoveSpeed;						//< Units per second at full speed
	public float	MoveErrorAngle;					//< Degrees a move may stray from its aim
	public float	MoveTime;						//< Seconds a move lasts
	public float	MoveWaitTime;					//< Seconds of rest between moves
	public float	MoveBlendTime;					//< Seconds to blend into a new velocity
	public float	RotateSpeed;					//< Degrees per second the actor turns
	
	// Shooting
	public Projectile m_projectilePrefab;			//< Bullet the actor fires
	public int		BulletDamage;					//< Damage each bullet inflicts
	public float	BulletSpeed;					//< Units per second a bullet travels
	public float	BulletsAtOnce;					//< Bullets in one shot
	public float	ShotsPerSec;					//< Shots per second within a burst
	public int		ShotsInBurst;					//< Shots before waiting for the next burst
	public float	BurstWaitTime;					//< Seconds to wait between bursts
	public float	AimDistributionAngle;			//< Degrees the bullets of a shot spread over
	
	// Health
	public int		MaxHealth;						//< Health at start
	public float	InvulnerableTime;				//< Seconds without damage after a hit
	
	// Breeding
	public float	MateInterval;					//< Seconds between matings
	public int		NumOffspring;					//< Children of one mating
	
	private float	m_health;						//< Current health
	private float	m_invulnerableUntil;			//< Time until which damage is ignored
	private Vector3	m_velocity;						//< Current velocity
	private float	m_nextShotTime;					//< Time at which the next shot may be fired
	private int		m_shotsFired;					//< Shots fired in the current burst
	
	/// <summary>
	/// Gets or sets the color of the first mesh renderer found on the object or a child
	/// </summary>
	public Color Color
	{
		get
		{
			MeshRenderer renderer = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
			return renderer.material.color;
		}
		set
		{
			MeshRenderer renderer = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
			renderer.material.color = value;
		}
	}
	
	/// <summary>
	/// Returns the current health, from MaxHealth down to 0
	/// </summary>
	public float GetHealth()
	{
		return m_health;
	}
	
	/// <summary>
	/// Takes damage unless invulnerable, and dies at no health
	/// </summary>
	public void ApplyDamage(int damage)
	{
		if(Time.time < m_invulnerableUntil) return;
		
		m_invulnerableUntil = Time.time + InvulnerableTime;
		m_health -= damage;
		if(OnDamaged != null) OnDamaged();
		
		if(m_health <= 0.0f)
		{
			ObjectManager.Create(Game.GetInstance().m_actorDeathFX, transform.position, Quaternion.identity);
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Called each frame the controller fires: shoots toward the direction at the actor's own rate
	/// </summary>
	public void Shoot(Vector3 direction)
	{
		TurnToward(direction);
		if(Time.time < m_nextShotTime) return;
		
		// One shot, its bullets spread over the distribution angle
		int bullets = Mathf.Max(1, (int)BulletsAtOnce);
		for(int i = 0; i < bullets; i++)
		{
			Quaternion spread = Quaternion.Euler(0.0f, AimDistributionAngle * ((i + 0.5f) / bullets - 0.5f), 0.0f);
			Projectile bullet = ObjectManager.Create(m_projectilePrefab, transform.position, transform.rotation) as Projectile;
			bullet.Damage = BulletDamage;
			bullet.Velocity = (spread * direction).normalized * BulletSpeed;
			bullet.Color = Color;
		}
		
		// Wait for the next shot of the burst, or for the next burst
		if(++m_shotsFired < ShotsInBurst)
		{
			m_nextShotTime = Time.time + 1.0f / ShotsPerSec;
		}
		else
		{
			m_shotsFired = 0;
			m_nextShotTime = Time.time + BurstWaitTime;
		}
	}
	
	/// <summary>
	/// Called each frame: blends toward the direction at MoveSpeed, kept apart from the other actors
	/// </summary>
	public void Move(Vector3 direction, bool shoot)
	{
		m_velocity = Vector3.Lerp(m_velocity, direction.normalized * MoveSpeed, Time.deltaTime / MoveBlendTime);
		
		// Repulsion stays on the ground plane
		Vector3 repulsion = GetComponent<Repulsor>().AggregateRepulsionVectors() * MoveSpeed;
		repulsion.y = 0.0f;
		transform.position += (m_velocity + repulsion) * Time.deltaTime;
		
		if(!shoot && direction.magnitude > 0.0f)
		{
			TurnToward(direction);
		}
	}
	
	/// <summary>
	/// Turns toward a direction at RotateSpeed degrees a second
	/// </summary>
	void TurnToward(Vector3 direction)
	{
		float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
		float current = transform.rotation.eulerAngles.y;
		transform.rotation = Quaternion.Euler(0.0f, Mathf.MoveTowardsAngle(current, angle, RotateSpeed * Time.deltaTime), 0.0f);
	}
	
	////////////////////////////////////////////////////////////////////
	// The sugar
	
	// Upon being instantiated
	void Start()
	{
		m_health = MaxHealth;
	}
	
	// Upon being destroyed
	void OnDestroy()
	{
		if(OnDestroyed != null) OnDestroyed();
	}
}
