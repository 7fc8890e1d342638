/*
 * Dresses a character by keeping one random entry from each of five part arrays active and
 * deactivating the rest; empty arrays are skipped.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Random Character")]
public class RandomCharacter : MonoBehaviour 
{
	public GameObject[] faces;
	public GameObject[] hairs;	//random hair or hat
	public GameObject[] tops;	//tshirt, jacket, armor, coat...
	public GameObject[] pants;
	public GameObject[] shoes;
	
	private int face;
	private int hair;
	private int top;
	private int pant;
	private int shoe;
	private bool started;

	public void Start () 
	{
		if(faces.Length != 0)
		{
			// Random.Range with int arguments excludes the maximum, so the chosen index is always
			// valid.
			face = UnityEngine.Random.Range(0, faces.Length);
			for(int i = 0; i < faces.Length; i++)
				if(i != face)
					faces[i].SetActive(false);
		}
		if(hairs.Length != 0)
		{
			hair = UnityEngine.Random.Range(0, hairs.Length);
			for(int i = 0; i < hairs.Length; i++)
				if(i != hair)
					hairs[i].SetActive(false);
		}
		if(tops.Length != 0)
		{
			top = UnityEngine.Random.Range(0, tops.Length);
			for(int i = 0; i < tops.Length; i++)
				if(i != top)
					tops[i].SetActive(false);
		}
		if(pants.Length != 0)
		{
			pant = UnityEngine.Random.Range(0, pants.Length);
			for(int i = 0; i < pants.Length; i++)
				if(i != pant)
					pants[i].SetActive(false);
		}
		if(shoes.Length != 0)
		{
			shoe = UnityEngine.Random.Range(0, shoes.Length);
			for(int i = 0; i < shoes.Length; i++)
				if(i != shoe)
					shoes[i].SetActive(false);
		}
		
		// Marks the choices as made, so that OnEnable, which also runs before the first Start,
		// does nothing until then.
		started = true;
	}
	
	public void OnEnable () 
	{
		if(!started)
			return;
        
		// Each re-enable hides the non-chosen parts again and keeps the same outfit; the chosen
		// parts are not reactivated here.
		if(faces.Length != 0)
			for(int i = 0; i < faces.Length; i++)
				if(i != face)
					faces[i].SetActive(false);
		if(hairs.Length != 0)
			for(int i = 0; i < hairs.Length; i++)
				if(i != hair)
					hairs[i].SetActive(false);
		if(tops.Length != 0)
			for(int i = 0; i < tops.Length; i++)
				if(i != top)
					tops[i].SetActive(false);
		if(pants.Length != 0)
			for(int i = 0; i < pants.Length; i++)
				if(i != pant)
					pants[i].SetActive(false);
		if(shoes.Length != 0)
			for(int i = 0; i < shoes.Length; i++)
				if(i != shoe)
					shoes[i].SetActive(false);
	}
}
