/*
 * Shows a message when any achievement unlocks, listening only while enabled: it fills title and
 * description, makes the group visible, plays the sound and hides it 8 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementMessage : MonoBehaviour
{
	public CanvasGroup group;
	
	public Text title;
	public Text description;
	
	public AudioSource source;

	void Awake()
	{
		group.alpha = 0;
		source = GetComponent<AudioSource>();
	}
	
	void OnEnable()
	{
		AchievementSystem.OnAchievementUnlocked += ShowMessage;
	}
	
	void OnDisable()
	{
		AchievementSystem.OnAchievementUnlocked -= ShowMessage;
	}
	
	void ShowMessage(Achievement a)
	{
		title.text = a.name;
		description.text = a.description;
		group.alpha = 1;
		source.Play();
		
		Invoke("HideMessage", 8);
	}
	
	void HideMessage()
	{
		group.alpha = 0;
	}
}
