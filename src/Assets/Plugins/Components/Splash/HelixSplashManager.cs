/*
 * Waits until every splash component found in the scene reports finished, then fades a full-screen
 * texture in. Outside the editor, it loads the next scene once the advance delay has passed. In
 * the editor it shows a button instead, which restarts all components and clears the finished
 * state.
 */
using UnityEngine;

public class HelixSplashManager : MonoBehaviour {
	
	public string m_nextScene;
	public float m_delayBeforeAdvancing = 0;
	public float m_fadeExponent;
	public Texture m_fadeTexture;
	
	private HelixSplashComponent[] m_components;
	private bool m_isFinished;
	private float m_finishedTime;
	
	void OnGUI() {
		// For fading to next scene
		if(m_isFinished) {
			// Alpha grows from 0 to 1 across the advance delay. For example, with delay 2 and
			// exponent 1, alpha is 0.5 one second after finishing.
			float alpha = Mathf.Pow(Mathf.Clamp((Time.time - m_finishedTime) / m_delayBeforeAdvancing, 0, 1), m_fadeExponent);
			GUI.color = new Color(1,1,1,alpha);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), m_fadeTexture);
			GUI.color = Color.white;
			
			if(Application.isEditor && (Time.time - m_finishedTime >= m_delayBeforeAdvancing && GUI.Button(new Rect(0, 0, 120, 30), "RESTART"))) {
				for(int i = 0; i < m_components.Length; i++) {
					m_components[i].Restart();
				}
				m_isFinished = false;
			}
		}
    }
	
	void Start () {
		m_components = (HelixSplashComponent[])FindObjectsOfType(typeof(HelixSplashComponent));
		m_isFinished = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!m_isFinished) {
			// Find if splashes are finished
			bool finished = true;
			for(int i = 0; i < m_components.Length; i++) {
				// With no components the AND stays true, so the manager finishes on its first
				// frame.
				finished &= m_components[i].IsFinished();
			}
			m_isFinished = finished;
			
			if(m_isFinished) {
				m_finishedTime = Time.time;
			}
		} else if(!Application.isEditor && (Time.time - m_finishedTime >= m_delayBeforeAdvancing)) {
			Application.LoadLevel(m_nextScene);
		}
	}
}
