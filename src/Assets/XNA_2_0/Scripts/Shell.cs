/*
 * Draws the title menu with immediate-mode GUI and switches between its Title, Tutorial and About
 * screens. Play spawns a Game from the prefab and deactivates this object. The game later
 * reactivates it, and OnEnable then returns to the title and rereads the best score the game
 * saved. Tutorial and About show a scrolling text asset with a Back button, and Quit exits the
 * application.
 */
using UnityEngine;

public class Shell : MonoBehaviour
{
	// Singleton
	public static Shell s_instance = null;		//< The shell singleton
	
	public enum ShellState
	{
		Title,
		Tutorial,
		Settings,
		About
	}
 	
	public Game		m_gamePrefab;				//< Game prefab
	public GUISkin	m_guiSkin;					//< Visual skin for GUI
	public TextAsset m_tutorialText;			//< Tutorial text file
	public TextAsset m_aboutText;				//< About text file
	
	public int		m_margin = 40;				//< Margin from the screen edge to frame all GUI
	public int		m_buttonWidth = 200;		//< Standard button width
	public int		m_buttonHeight = 50;		//< Standard button height
	public int		m_buttonSpacing = 20;		//< Standard button spacing

	private Vector2	m_scrollPosition = Vector2.zero;	//< Current scroll position
	/// <summary>
	/// Selects which screen OnGUI draws. Only the title buttons and the Back buttons change it.
	/// </summary>
	private ShellState m_shellState = ShellState.Title;	//< Current state the shell is in
	private int		m_bestScore = 0;			//< Best score referenced from PlayerPrefs
	
	public static Shell GetInstance()
	{
		// A destroyed instance tests false, so the lookup runs again.
		if(s_instance)
		{
			return s_instance;
		}
		else
		{
			s_instance = FindObjectOfType(typeof(Shell)) as Shell;
			return s_instance;
		}
	}
	
	////////////////////////////////////////////////////////////////////
	// The sugar
	
	void OnEnable()
	{
		// Runs on every reactivation after a game, so the menu reopens on the title with a freshly
		// read best score.
		m_shellState = ShellState.Title;
		
		m_bestScore = PlayerPrefs.GetInt("BestScore", 0);
	}
	
	void OnGUI()
	{
		GUI.skin = m_guiSkin;
		
		GUI.Label(new Rect(m_margin, m_margin, 400, 50), "Protean", m_guiSkin.GetStyle("title"));
		GUI.Label(new Rect(m_margin + 5, m_margin + 60, 400, 50), "Ludum Dare 24: \"Evolution\"", m_guiSkin.GetStyle("body-text"));
		
		switch(m_shellState)
		{
		case ShellState.Title:
			// Rows stack up from the bottom margin, with row n at Screen.height - margin - (height
			// + spacing) * n. With the defaults on a 720-pixel screen, row 4 sits at y 400 and row
			// 1 at 610.
			GUI.Label(new Rect(Screen.width - m_margin - m_buttonWidth - m_buttonSpacing - 400, Screen.height - m_margin - (m_buttonHeight + m_buttonSpacing) * 4, 400, m_buttonHeight), "Best Score: " + m_bestScore.ToString(), m_guiSkin.GetStyle("body-text-right"));
			if(GUI.Button(new Rect(Screen.width - m_margin - m_buttonWidth, Screen.height - m_margin - (m_buttonHeight + m_buttonSpacing) * 4, m_buttonWidth, m_buttonHeight), "Play", m_guiSkin.GetStyle("shell-button")))
			{
				AudioMixer.PlaySound("Button Press");
				// The game is created while this object is still active, so the Game's Awake can
				// find it before it is switched off.
				Instantiate(m_gamePrefab);
				gameObject.active = false;
			}
			if(GUI.Button(new Rect(Screen.width - m_margin - m_buttonWidth, Screen.height - m_margin - (m_buttonHeight + m_buttonSpacing) * 3, m_buttonWidth, m_buttonHeight), "Tutorial", m_guiSkin.GetStyle("shell-button")))
			{
				AudioMixer.PlaySound("Button Press");
				// Tutorial and About share one scroll position, so it is reset to open each screen
				// at the top.
				m_scrollPosition = Vector2.zero;
				m_shellState = ShellState.Tutorial;
			}
			if(GUI.Button(new Rect(Screen.width - m_margin - m_buttonWidth, Screen.height - m_margin - (m_buttonHeight + m_buttonSpacing) * 2, m_buttonWidth, m_buttonHeight), "About", m_guiSkin.GetStyle("shell-button")))
			{
				AudioMixer.PlaySound("Button Press");
				m_scrollPosition = Vector2.zero;
				m_shellState = ShellState.About;
			}
			if(GUI.Button(new Rect(Screen.width - m_margin - m_buttonWidth, Screen.height - m_margin - (m_buttonHeight + m_buttonSpacing) * 1, m_buttonWidth, m_buttonHeight), "Quit", m_guiSkin.GetStyle("shell-button")))
			{
				AudioMixer.PlaySound("Button Press");
				Application.Quit();
			}
			break;
		case ShellState.Tutorial:
			// The text box fills the right half starting a third of the way down, and its height
			// leaves room for two button rows. With the defaults and height 720 it is 480 - 140 -
			// 40 = 300 pixels.
			GUILayout.BeginArea(new Rect(Screen.width / 2, Screen.height / 3, Screen.width / 2 - m_margin, (Screen.height / 3 * 2) - (m_buttonHeight + m_buttonSpacing) * 2 - m_margin));
			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);
			GUILayout.Label(m_tutorialText.text, m_guiSkin.GetStyle("body-text"));
			GUILayout.EndScrollView();
			GUILayout.EndArea();
			if(GUI.Button(new Rect(Screen.width - m_margin - m_buttonWidth, Screen.height - m_margin - (m_buttonHeight + m_buttonSpacing) * 1, m_buttonWidth, m_buttonHeight), "Back", m_guiSkin.GetStyle("shell-button")))
			{
				AudioMixer.PlaySound("Button Press");
				m_shellState = ShellState.Title;
			}
			break;
		case ShellState.About:
			GUILayout.BeginArea(new Rect(Screen.width / 2, Screen.height / 3, Screen.width / 2 - m_margin, (Screen.height / 3 * 2) - (m_buttonHeight + m_buttonSpacing) * 2 - m_margin));
			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);
			GUILayout.Label(m_aboutText.text, m_guiSkin.GetStyle("body-text"));
			GUILayout.EndScrollView();
			GUILayout.EndArea();
			if(GUI.Button(new Rect(Screen.width - m_margin - m_buttonWidth, Screen.height - m_margin - (m_buttonHeight + m_buttonSpacing) * 1, m_buttonWidth, m_buttonHeight), "Back", m_guiSkin.GetStyle("shell-button")))
			{
				AudioMixer.PlaySound("Button Press");
				m_shellState = ShellState.Title;
			}
			break;
		}
	}
}
