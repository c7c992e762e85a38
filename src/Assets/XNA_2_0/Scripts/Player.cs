using UnityEngine;

/// <summary>
/// Represents the component that exists on the player instance, the game object
/// </summary>
public class Player : MonoBehaviour
{
	public Actor m_actor;						//< Player actor reference
	public bool	m_autoFire = true;				//< Whether or not to shoot if left mouse is not held

	/// <summary>
	/// Scales from 0 to 1 of max health, based on the actor's own self hp
	/// </summary>
	public float GetHealthPercent()
	{
		// Clamped to 0..1, and 0 once the actor is gone.
		return m_actor ? Mathf.Clamp01(m_actor.GetHealth() / m_actor.MaxHealth) : 0.0f;
	}

	/// <summary>
	/// Delegate function called through actor event for component damage
	/// </summary>
	void OnActorDamaged()
	{
		CameraShake.Shake(1.0f, 0.5f);
		AudioMixer.PlaySound("Player Take Hit");
	}
	
	/// <summary>
	/// Delegate function called through actor event for component destroyed
	/// </summary>
	void OnActorDestroyed()
	{
		AudioMixer.PlaySound("Player Die");
		// Once this object is destroyed, Game shows the game over text.
		Destroy(gameObject);
	}
	
	////////////////////////////////////////////////////////////////////
	// The sugar
	
	// Upon being instantiated
	void Start()
	{
		// The player actor is always white; enemies get random hues in Game.
		m_actor.Color = Color.white;
		// Subscriptions happen in Start, so m_actor must already be assigned on the prefab.
		m_actor.OnDamaged += OnActorDamaged;
		m_actor.OnDestroyed += OnActorDestroyed;
	}
	
	// Upon each step
	void Update()
	{
		// Don't go on if the actor isn't there
		if(!m_actor) return;
		
		// Shoot while the left mouse is held or auto fire is on
		bool shoot = (Input.GetMouseButton(0) || m_autoFire);
		if(shoot)
		{
			// Shoot, using direction from actor to mouse position
			Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(
				new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.transform.position.y));
			// The mouse point is projected a camera-height away, which reaches the y = 0 plane for
			// a straight-down camera. Aim uses only X and Z, and its length grows with cursor
			// distance.
			Vector2 shootDirection = new Vector2(mouseWorldPosition.x, mouseWorldPosition.z) -
				new Vector2(m_actor.transform.position.x, m_actor.transform.position.z);
			m_actor.Shoot(new Vector3(shootDirection.x, 0.0f, shootDirection.y));
		}
		
		// Gather motion direction from WASD / arrow keys
		float xMovementInput = 0.0f;
		// Opposite keys cancel out. Diagonal input has a length of about 1.41 as passed to Move.
		float zMovementInput = 0.0f;
		if(Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
		{
			zMovementInput += 1.0f;
		}
		if(Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
		{
			zMovementInput -= 1.0f;
		}
		if(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
		{
			xMovementInput -= 1.0f;
		}
		if(Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
		{
			xMovementInput += 1.0f;
		}

		// Move the actor
		m_actor.Move(new Vector3(xMovementInput, 0.0f, zMovementInput), shoot);
	}
}
