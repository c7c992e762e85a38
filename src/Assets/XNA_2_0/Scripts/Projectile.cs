using UnityEngine;

// Projectiles move at a constant velocity and are disabled upon hitting something
[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour
{
	/// <summary>
	/// Shared by all projectiles and used only to give each a unique name.
	/// </summary>
	private static int s_id;						//< Counter used to name projectiles
	public int Damage;								//< Damage this projectile inflicts upon impact with an actor
	public Vector3 Velocity;						//< Constant velocity that the projectile is traveling with
	public bool PlayerOwned;						//< Whether this projectile is player-owned or not
	private bool m_destroyed = false;				//< Internal flag to mark if the projectile should no longer move or do damage
	
	/// <summary>
	/// Gets or sets the color of the first mesh renderer found on the object or a child
	/// </summary>
	public Color Color
	{
		get
		{
			// Reading renderer.material gives this object its own material instance, so colour
			// changes do not spread to other projectiles.
			MeshRenderer renderer = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
			return renderer.material.color;
		}
		set
		{
			MeshRenderer renderer = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
			renderer.material.color = value;
		}
	}
	
	////////////////////////////////////////////////////////////////////
	// The sugar
	
	// Monobehaviour delegate, upon instantiation
	void Awake()
	{
		name = "Projectile " + s_id++;
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// A disabled projectile does no damage; OnEnable clears the flag so a re-enabled one hits
		// again.
		if(m_destroyed) return;
		
		// Damage the actor that was hit
		Actor actor = collision.gameObject.GetComponent<Actor>();
		// Hitting a non-actor still disables the projectile.
		if(actor)
		{
			actor.ApplyDamage(Damage);
		}
		
		// Reset
		ObjectManager.Disable(this);
	}
	
	void OnDisable()
	{
		m_destroyed = true;
	}
	
	void OnEnable()
	{
		m_destroyed = false;
	}
	
	void Start()
	{
		// Kinematic, so physics never moves it; Update moves it by Velocity each frame.
		rigidbody.isKinematic = true;
	}
	
	// Monobehaviour delegate, upon each frame
	void Update()
	{
		transform.position += Velocity * Time.deltaTime;
	}
}
