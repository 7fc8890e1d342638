/*
 * Each frame casts a ray from the main camera through the mouse and moves a marker object to the
 * hit point. While the left button is held, it spawns the selected prefab there at most once every
 * 0.1 seconds. Space and the up and down arrows cycle the selection and show its index on screen.
 */
using UnityEngine;

[System.Serializable]
public class Raycast : MonoBehaviour
{
	public GameObject moveThis;
	public RaycastHit hit;
	public GameObject[] createThis;
	public float cooldown;
	public float changeCooldown;
	public int selected;
	public GUIText writeThis;
	private float rndNr;
	public virtual void  Start (){
		writeThis.text = selected.ToString();
	}
	public virtual void  Update (){
		// Both cooldowns count down by frame time and allow their action again once they reach
		// zero or below.
		if(cooldown > 0) cooldown -= Time.deltaTime;
		if(changeCooldown > 0) changeCooldown -= Time.deltaTime;
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast(ray, out hit)) { 
			moveThis.transform.position = hit.point;
			if (Input.GetMouseButton(0) && cooldown <= 0){
				Instantiate (createThis[selected], moveThis.transform.position , moveThis.transform.rotation);
				cooldown = 0.1f;
				}
			}
			
		if (Input.GetKeyDown("space") && changeCooldown <= 0){
			selected++;
			// Past the last index the selection wraps to 0: with three prefabs, 2 goes to 0.
			if (selected > createThis.Length-1)
			selected = 0;
			writeThis.text = selected.ToString();
			changeCooldown = 0.1f;
		}
		if (Input.GetKeyDown(KeyCode.UpArrow) && changeCooldown <= 0){
			selected++;
			if (selected > createThis.Length-1)
			selected = 0;
			writeThis.text = selected.ToString();
			changeCooldown = 0.1f;
		}
		
		if (Input.GetKeyDown(KeyCode.DownArrow) && changeCooldown <= 0){
			selected--;
			// Below 0 the selection wraps to the last index.
			if (selected < 0)
			selected = createThis.Length-1;
			writeThis.text = selected.ToString();
			changeCooldown = 0.1f;
		}
	}
}
