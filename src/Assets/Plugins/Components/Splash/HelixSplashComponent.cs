/*
 * Moves its object once from a start to an end local position after a delay, then plays any
 * attached audio source. Start calls Restart to set the clock and position, and Update sets the
 * flag that IsFinished reports.
 */
using UnityEngine;

public class HelixSplashComponent : MonoBehaviour {
	
	public Vector3 m_initialPosition;
	public Vector3 m_finalPosition;
	public float m_delayBeforeAnimating = 0;
	public float m_animationDuration = 0;
	public float m_animationExponent;
	
	private float m_startTime;
	private bool m_isFinished;
	
	public bool IsFinished()
	{
		return m_isFinished;
	}
	
	public void Restart()
	{
		m_startTime = Time.time;
		transform.localPosition = m_initialPosition;
		m_isFinished = false;
	}
	
	// Use this for initialization
	void Start () {
		Restart();
	}
	
	// Update is called once per frame
	void Update() {
		if(m_isFinished) return;
		
		float currentTime = Time.time - m_startTime;
		if(currentTime > m_delayBeforeAnimating)
		{
			currentTime -= m_delayBeforeAnimating;
			if(m_animationDuration > 0)
			{
				// Progress is raised to the exponent. For example, with delay 1, duration 2 and
				// exponent 2, at 2s after Restart the progress is (1/2)^2 = 0.25 of the way.
				float percentProgress = Mathf.Pow(Mathf.Clamp(currentTime / m_animationDuration, 0, 1), m_animationExponent);
				transform.localPosition = Vector3.Lerp(m_initialPosition, m_finalPosition, percentProgress);
				
				if(percentProgress >= 1)
				{
					m_isFinished = true;
					
					// Play sounds
					if(audio != null)
					{
						audio.Play();
					}
				}
			}
			else
			{
				// A zero or negative duration jumps straight to the end position once the delay
				// has passed.
				transform.localPosition = m_finalPosition;
				m_isFinished = true;
				
				// Play sounds
				if(audio != null)
				{
					audio.Play();
				}
			}
		}
	}
}
