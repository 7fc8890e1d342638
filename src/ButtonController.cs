/*
 * Drives the on-screen touch buttons from game state and routes task and inventory input. Start
 * caches each Joystick's idle texture and its touchedTexture as a second "active" texture, then
 * Update swaps between the two every frame from player, weapon, camera and pause state, and hides
 * buttons that have nothing to act on. The private switched flag chooses between the weapon HUD
 * and the inventory HUD; SwitchWeaponInventory is the only place that flips it and it also toggles
 * the player's GUI elements. Awake registers this component in LevelStatus, and Start needs
 * LevelStatus.player to be set already.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Button Controller")]

public class ButtonController : MonoBehaviour{
	public Joystick levelTaskButton;
	public AudioClip levelTaskSound;
	public Joystick ingameMenuButton;
	public Joystick pauseMenuButton;
	public Joystick walkRunButton;
	public Joystick crouchButton;
	public Joystick fpsTpsViewButton;
	public Joystick aimButton;
	public Joystick fireButton;
	public Joystick downSightButton;
	public Joystick primSecModeButton;
	public Joystick previousWeaponButton;
	public Joystick nextWeaponButton;
	public Joystick flashLightButton;
	public Joystick previousInventoryButton;
	public Joystick nextInventoryButton;
	public Joystick weaponInventoryButton;
	
	/// <summary>
	/// Cached from LevelStatus.player in Start; Update and SwitchWeaponInventory dereference it
	/// without checks.
	/// </summary>
	private Player player;
	
	private Texture levelTaskGUI;
	private Texture levelTaskTex;
	private Texture ingameMenuGUI;
	private Texture ingameMenuTex;
	private GameObject pauseMenuObj;
	private Texture pauseMenuGUI;
	private Texture pauseMenuTex;
	private Texture walkRunGUI;
	private Texture walkRunTex;
	private GameObject crouchObj;
	private Texture crouchGUI;
	private Texture crouchTex;
	private Texture fpsTpsViewGUI;
	private Texture fpsTpsViewTex;
	private Texture aimGUI;
	private Texture aimTex;
	private GameObject fireObj;
	private GameObject flashLightObj;
	private Texture flashLightGUI;
	private Texture flashLightTex;
	private GameObject downSightObj;
	private Texture downSightGUI;
	private Texture downSightTex;
	private GameObject primSecModeObj;
	private Texture primSecModeGUI;
	private Texture primSecModeTex;
	private GameObject previousWeaponObj;
	private GameObject nextWeaponObj;
	private GameObject previousInventoryObj;
	private GameObject nextInventoryObj;
	private Texture weaponInvGUI;
	private Texture weaponInvTex;
	
	/// <summary>
	/// True while the weapon HUD is shown, false while the inventory HUD is shown.
	/// </summary>
	private bool switched;
	
	/// <summary>
	/// Edge latch for the "JoystickAxe6" axis, so one push switches the HUD only once.
	/// </summary>
	private bool joystickAxe6;
	
	public virtual void Awake (){
		LevelStatus.buttonController = this;
	}

	public virtual void Start (){
		player = LevelStatus.player;
		
		// Each block below keeps the button's current texture as the idle look and its
		// touchedTexture as the active look, then clears touchedTexture on the button, leaving
		// Update to pick between the two cached textures.
		if(levelTaskButton != null){
			levelTaskGUI = levelTaskButton.guiTexture.texture;
			levelTaskTex = levelTaskButton.touchedTexture;
			levelTaskButton.touchedTexture = null;
		}
		
		if(ingameMenuButton != null){
			ingameMenuGUI = ingameMenuButton.guiTexture.texture;
			ingameMenuTex = ingameMenuButton.touchedTexture;
			ingameMenuButton.touchedTexture = null;
		}
		
		if(pauseMenuButton != null){
			pauseMenuObj = pauseMenuButton.gameObject;
			pauseMenuGUI = pauseMenuButton.guiTexture.texture;
			pauseMenuTex = pauseMenuButton.touchedTexture;
			pauseMenuButton.touchedTexture = null;
		}
		
		if(walkRunButton != null){
			walkRunGUI = walkRunButton.guiTexture.texture;
			walkRunTex = walkRunButton.touchedTexture;
			walkRunButton.touchedTexture = null;
		}
		
		if(crouchButton != null){
			crouchObj = crouchButton.gameObject;
			crouchGUI = crouchButton.guiTexture.texture;
			crouchTex = crouchButton.touchedTexture;
			crouchButton.touchedTexture = null;
		}
		
		if(fpsTpsViewButton != null){
			fpsTpsViewGUI = fpsTpsViewButton.guiTexture.texture;
			fpsTpsViewTex = fpsTpsViewButton.touchedTexture;
			fpsTpsViewButton.touchedTexture = null;
		}

		if(aimButton != null){
			aimGUI = aimButton.guiTexture.texture;
			aimTex = aimButton.touchedTexture;
			aimButton.touchedTexture = null;			
		}
		
		if(fireButton != null){
			fireObj = fireButton.gameObject;
			// Touch-exclusive firing only when auto-aim is off and gyro aiming is in use.
			fireButton.touchExclusive = !player.gameStatus.autoAim.autoAiming && GameStatus.useGyro;
		}

		if(flashLightButton != null){
			flashLightObj = flashLightButton.gameObject;
			flashLightGUI = flashLightButton.guiTexture.texture;
			flashLightTex = flashLightButton.touchedTexture;
			flashLightButton.touchedTexture = null;
		}

		if(downSightButton != null){
			downSightObj = downSightButton.gameObject;
			downSightGUI = downSightButton.guiTexture.texture;
			downSightTex = downSightButton.touchedTexture;
			downSightButton.touchedTexture = null;			
		}

		if(primSecModeButton != null){
			primSecModeObj = primSecModeButton.gameObject;
			primSecModeGUI = primSecModeButton.guiTexture.texture;
			primSecModeTex = primSecModeButton.touchedTexture;
			primSecModeButton.touchedTexture = null;			
		}
		
		if(previousWeaponButton != null) previousWeaponObj = previousWeaponButton.gameObject;
		if(nextWeaponButton != null) nextWeaponObj = nextWeaponButton.gameObject;
		
		if(previousInventoryButton != null) previousInventoryObj = previousInventoryButton.gameObject;
		if(nextInventoryButton != null) nextInventoryObj = nextInventoryButton.gameObject;
		
		if(weaponInventoryButton != null){
			weaponInvGUI = weaponInventoryButton.guiTexture.texture;
			weaponInvTex = weaponInventoryButton.touchedTexture;
			weaponInventoryButton.touchedTexture = null;
		}
		
		// Starting false means the call below flips it to true, so the level opens on the weapon
		// HUD.
		switched = false;
		SwitchWeaponInventory();
	}

	public virtual void Update (){
		// The axis must fall below -0.5 to switch, and the latch only re-arms once the axis reads
		// exactly 0; e.g. -0.8 switches, holding -0.8 or easing to -0.3 does nothing, and
		// returning to 0 allows the next switch.
		if(!joystickAxe6 && !(Input.GetAxis("JoystickAxe6") >= -0.5F)){
			joystickAxe6 = true;
			SwitchWeaponInventory();
		}
		else if(joystickAxe6 && Input.GetAxis("JoystickAxe6") == 0) joystickAxe6 = false;
		
		if(Input.GetButtonDown("ShowTask")) LevelStatus.pauseMenu.ShowTask();
		if(Input.GetButtonDown("ShowInventory")) SwitchWeaponInventory();
	
		
		if(ingameMenuButton != null) ingameMenuButton.gui.texture = !LevelStatus.pauseMenu.ingameMenu ? ingameMenuGUI : ingameMenuTex;
		
		if(pauseMenuButton != null){
			// Hidden while the pause menu hides the GUI or while the level state machine reports
			// unlocked.
			pauseMenuObj.SetActive(!LevelStatus.pauseMenu.hideGUI && !player.levelStateMachine.unlocked);
			if(pauseMenuObj.activeSelf) pauseMenuButton.gui.texture = !LevelStatus.pauseMenu.IsGamePaused() ? pauseMenuGUI : pauseMenuTex;
		}
		
		// Run, crouch and aim states come from the first-person animator when one exists,
		// otherwise from the third-person one.
		if(walkRunButton != null) walkRunButton.gui.texture = (player.fpsAnim != null ? player.fpsAnim.run : player.tpsAnim.run) ? walkRunTex : walkRunGUI;

		if(crouchButton != null) crouchButton.gui.texture = (player.fpsAnim != null ? player.fpsAnim.crouch : player.tpsAnim.crouch) ? crouchTex : crouchGUI;

		if(fpsTpsViewButton != null && player.tpsCam != null) fpsTpsViewButton.gui.texture = player.tpsCam.startThirdPerson ? fpsTpsViewTex : fpsTpsViewGUI;

		if(aimButton != null) aimButton.gui.texture = (player.fpsAnim != null ? player.fpsAnim.aim : player.tpsAnim.aim) ? aimTex : aimGUI;
	
		// The fire button is shown only while the current weapon slot holds a weapon.
		if(fireButton != null) fireObj.SetActive(player.weapons[player.currentWeapon].weapon != null);
	
		if(flashLightButton != null){
			// The flashlight button needs weapon mode, a weapon and a flashlight; it shows the
			// active texture while the light is enabled.
			flashLightObj.SetActive((switched) && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.flashlight != null);
			if(flashLightObj.activeSelf) flashLightButton.gui.texture = !player.weapons[player.currentWeapon].weapon.flashlight.enabled ? flashLightGUI : flashLightTex;
		}

		if(downSightButton != null){
			downSightObj.SetActive(player.weapons[player.currentWeapon].weapon != null);
			// Reads the static downSight flag of whichever camera type the player uses.
			if(downSightObj.activeSelf) downSightButton.gui.texture = (player.fpsCam != null? FPSCamera.downSight : TPSCamera.downSight) ? downSightTex : downSightGUI;
		}

		if(primSecModeButton != null){
			primSecModeObj.SetActive(player.weapons[player.currentWeapon].weapon != null);
			if(primSecModeObj.activeSelf) primSecModeButton.gui.texture = player.primary ? primSecModeTex : primSecModeGUI;
		}
		
		if(previousWeaponButton != null) previousWeaponObj.SetActive((switched) && player.weapons[player.currentWeapon].weapon != null);
		if(nextWeaponButton != null) nextWeaponObj.SetActive((switched) && player.weapons[player.currentWeapon].weapon != null);
		
		// Inventory arrows appear only in inventory mode and only when the current item's amount
		// is above zero.
		if(previousInventoryButton != null) previousInventoryObj.SetActive((!switched) && player.inventory[player.currentInventory].amount > 0);
		if(nextInventoryButton != null) nextInventoryObj.SetActive((!switched) && player.inventory[player.currentInventory].amount > 0);
	}
	
	public virtual void ShowTaskButton (  bool show  ){
		if(levelTaskButton != null) levelTaskButton.gameObject.SetActive(show);
	}
	
	public virtual void SetNewTaskDelayed (  string newTask  ){
		// Marks the task as unread and waits 2 seconds before showing it.
		StartCoroutine(SetNewTask(newTask,true,2));
	}
	
	/// <summary>
	/// Updates the level task and the task button; notread selects the highlighted texture and the
	/// sound, and delay is the wait before an unread task appears.
	/// </summary>
	public virtual IEnumerator SetNewTask (  string newTask,   bool notread,   float delay  ){
		if(GameStatus.currLevelTask != newTask){
			if(notread) yield return new WaitForSeconds(delay);
			// Abandons the update, leaving currLevelTask unchanged, when fewer than delay seconds
			// have passed since the level loaded; with notread false there is no wait, so a call 1
			// s into the level with delay 2 stops here.
			if(Time.timeSinceLevelLoad < delay) yield break;
			
			// An empty task hides the button; the sound plays only for a non-empty unread task.
			if(levelTaskButton != null) levelTaskButton.gameObject.SetActive(newTask != string.Empty);
			if(levelTaskSound != null) if(notread && newTask != string.Empty) LevelStatus.player.audio.PlayOneShot(levelTaskSound);
		}
	
		// The texture is also refreshed for an unchanged task when it is being marked as read.
		if(levelTaskButton != null) if(GameStatus.currLevelTask != newTask || !notread){
	
			// Yielding a plain value resumes on the next frame, giving the button's gui one frame
			// to appear.
			if(levelTaskButton.gui == null) yield return levelTaskButton.gui != null;
			// Read tasks show the idle texture, unread ones the highlighted texture.
			if(levelTaskButton.gui != null) levelTaskButton.gui.texture = !notread ? levelTaskGUI : levelTaskTex;
		}
		
		// Stored last, so the comparisons above see the previous task.
		GameStatus.currLevelTask = newTask;
	}
	
	/// <summary>
	/// Flips between weapon and inventory HUDs: weapon, burst mode, bullet and clip displays follow
	/// switched, and the four inventory displays follow its inverse.
	/// </summary>
	public virtual void SwitchWeaponInventory (){
		switched = !switched;
		
		if(player.playerGUI.weaponGUI != null) player.playerGUI.weaponGUI.gameObject.SetActive(switched);
		if(player.playerGUI.burstModeGUI != null) player.playerGUI.burstModeGUI.gameObject.SetActive(switched);
		if(player.playerGUI.bulletsLeftGUI != null) player.playerGUI.bulletsLeftGUI.gameObject.SetActive(switched);
		if(player.playerGUI.clipsGUI != null) player.playerGUI.clipsGUI.gameObject.SetActive(switched);
		
		if(player.playerGUI.inventoryGUI != null) player.playerGUI.inventoryGUI.gameObject.SetActive(!switched);
		if(player.playerGUI.invNameGUI != null) player.playerGUI.invNameGUI.gameObject.SetActive(!switched);
		if(player.playerGUI.invAmountGUI != null) player.playerGUI.invAmountGUI.gameObject.SetActive(!switched);
		if(player.playerGUI.invPointsGUI != null) player.playerGUI.invPointsGUI.gameObject.SetActive(!switched);
		
		// The button shows its idle texture in weapon mode and its active texture in inventory
		// mode.
		if(weaponInventoryButton != null) weaponInventoryButton.guiTexture.texture = switched ? weaponInvGUI : weaponInvTex;
	}
}
