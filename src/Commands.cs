using UnityEngine;

[System.Serializable]
public class Commands {
	// Sounds.
	public AudioClip[] numberedSound; // Sounds saying "One", "Two", etc.
	public AudioClip moveToSound; // Sound saying "Move to".
	public AudioClip thereSound; // Sound just saying there.
	public AudioClip returnSound; // Sound saying "Return to base".
	public AudioClip ceaseFireSound; // Sound saying "Cease fire".
	public AudioClip fireAtWillSound; // Sound saying "Fire at will".
	public AudioClip dismissSound; // Sound saying "That will be all, men".

	// Masks.
	public LayerMask navmeshMask;
}
