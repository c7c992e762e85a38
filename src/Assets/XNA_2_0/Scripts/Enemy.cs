using UnityEngine;

/// <summary>
/// Represents the component that drives an enemy actor, as Player drives the player's
/// </summary>
public class Enemy : MonoBehaviour
{
	public Actor	m_actor;						//< Enemy actor reference
	private Vector3	m_moveDirection;				//< Heading of the current move
	private float	m_moveEndTime;					//< Time at which the current move ends
	private float	m_nextMoveTime;					//< Time at which the next move starts
	private float	m_nextMateTime;					//< Time at which to breed next
	
	/// <summary>
	/// Links the enemy to the actor it drives
	/// </summary>
	public void SetActor(Actor actor)
	{
		m_actor = actor;
		m_nextMateTime = Time.time + actor.MateInterval;
	}
	
	/// <summary>
	/// Breeds with another living enemy, chosen at random, while under the mate ceiling
	/// </summary>
	void Breed()
	{
		Game game = Game.GetInstance();
		Enemy[] enemies = FindObjectsOfType(typeof(Enemy)) as Enemy[];
		if(game.IsQuitting || game.GetNumEnemiesAlive() >= game.m_mateCeiling || enemies.Length < 2) return;
		
		int index = Random.Range(0, enemies.Length - 1);
		Enemy mate = enemies[index] != this ? enemies[index] : enemies[enemies.Length - 1];
		if(!mate.m_actor) return;
		
		for(int i = 0; i < m_actor.NumOffspring; i++)
		{
			Actor child = game.SpawnActor(m_actor, mate.m_actor, m_actor.transform.position);
			game.SpawnEnemy(child, m_actor.transform.position);
			Destroy(child.gameObject);
		}
	}
	
	////////////////////////////////////////////////////////////////////
	// The sugar
	
	// Upon each step
	void Update()
	{
		// Go once the actor is gone
		if(!m_actor)
		{
			Destroy(gameObject);
			return;
		}
		
		// Shoot at the player's actor, while there is one
		Player player = FindObjectOfType(typeof(Player)) as Player;
		Actor target = player ? player.m_actor : null;
		if(target)
		{
			m_actor.Shoot(target.transform.position - m_actor.transform.position);
		}
		
		// Move toward it (or the centre) off by the error angle, then rest
		if(Time.time >= m_nextMoveTime)
		{
			Vector3 goal = target ? target.transform.position : Vector3.zero;
			m_moveDirection = Quaternion.Euler(0.0f, Random.Range(-m_actor.MoveErrorAngle, m_actor.MoveErrorAngle), 0.0f) * (goal - m_actor.transform.position);
			m_moveEndTime = Time.time + m_actor.MoveTime;
			m_nextMoveTime = m_moveEndTime + m_actor.MoveWaitTime;
		}
		m_actor.Move(Time.time < m_moveEndTime ? m_moveDirection : Vector3.zero, target);
		
		// Breed every mate interval
		if(Time.time >= m_nextMateTime)
		{
			m_nextMateTime = Time.time + m_actor.MateInterval;
			Breed();
		}
	}
}
