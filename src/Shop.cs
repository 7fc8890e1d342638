/*
 * Runs an in-world shop where the player buys from a fixed stock of goods, or sells their own
 * weapons, ammo, inventory items, armor and spare lives, for level score. It opens when the player
 * walks into the trigger or, when a touch object is set, when the Action ray or a screen tap hits
 * that object; ShowShop sets the pause menu's shop flag, and OnGUI draws from that flag. Choosing
 * Buy or Sell calls RecreateArrays, which builds a source list (seller or playerGoods) and a
 * parallel buyer list of zero-amount entries that acts as the cart. BuyGoods moves single units
 * between the two lists on each click and totals the cart. Purchase applies the cart to the
 * player, adjusts the score and rebuilds the stock array from what remains.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Shop")]
public class Shop : MonoBehaviour
{
	// ************
	// Shop scripts
	// ************
	
	public Goods[] goods = new Goods[1];
	/// <summary>
	/// Fraction of the listed price paid to the player when selling; buying always uses the full
	/// price. With 0.7, an item priced 100 sells for RoundToInt(70) = 70.
	/// </summary>
	public float comission = 0.7f;
	// If left empty the shop will be active world wide
	// Such as at a main menu as well.
	public GameObject touchObject = null;
	/// <summary>
	/// Seconds between CheckLOD calls, which show or hide the touch object; they are scheduled only
	/// when a touch object is set.
	/// </summary>
	public float updateInterval = 1f;
	/// <summary>
	/// Camera distance below which CheckLOD shows the touch object.
	/// </summary>
	public float activeDistance = 4f;
	/// <summary>
	/// Maximum ray length for both the Action-button ray cast from the player and touch rays cast
	/// from the main camera.
	/// </summary>
	public float touchDistance = 6f;
	
	/// <summary>
	/// Stock for the Buy page, rebuilt from goods whenever a trading page opens; after a purchase,
	/// goods is rewritten from it.
	/// </summary>
	private List<Goods> seller = new List<Goods>();
	/// <summary>
	/// What the player can sell, built only when the Sell page opens.
	/// </summary>
	private List<Goods> playerGoods = new List<Goods>();
	/// <summary>
	/// Cart holding one entry per offered item, each starting at amount 0; clicks move single units
	/// between it and seller or playerGoods.
	/// </summary>
	private List<Goods> buyer = new List<Goods>();
	/// <summary>
	/// Start shows the choice page, while Buy and Sell draw BuyGoods over seller or playerGoods;
	/// OnGUI resets any other value to Start.
	/// </summary>
	private ShopPage currentPage;
	
	/// <summary>
	/// 0 is Weapon, 1 is Ammo and 2 is every other type, in the order of typeToolbarStrings.
	/// </summary>
	private int typeToolbarInt;
	private string[] typeToolbarStrings = new string[]{"Weapon", "Ammo", "Other"};
	private Vector2 scrollPosition = new Vector2(0,0);
	private Vector2 buyerScrollPosition = new Vector2(0,0);
	/// <summary>
	/// Unit price of each cart entry, indexed like buyer; RecreateArrays sizes it and BuyGoods
	/// fills it while drawing the cart.
	/// </summary>
	private int[] prices;
	/// <summary>
	/// Cart total from the last BuyGoods pass; the affordability check on the next click and
	/// Purchase both read it.
	/// </summary>
	private int amount;
	/// <summary>
	/// While true, the status row shows notEnoughText instead of the totals (see NotEnough).
	/// </summary>
	private bool notEnough;
	private string notEnoughText;
	/// <summary>
	/// Name of the last item moved, shown in the status row.
	/// </summary>
	private string goodsName = string.Empty;
	// For switched bags
	// Can't carry the previously carried bags anymore
	// Remove the bags from the last weapon
	private CarringTheBags bagsScript = null;
	/// <summary>
	/// Weapon slot the bags script held when the shop opened; Purchase skips it when choosing a
	/// replacement weapon, and -1 means no slot.
	/// </summary>
	private int bagsWeaponIndex = - 1;
	
	// Check if the shop is enabled
	public virtual void OnEnable()
	{
		// Deactivate touch object
		if(touchObject != null)
		{
			touchObject.SetActive(false);
			
			// Set level of detail
			InvokeRepeating("CheckLOD", UnityEngine.Random.Range(0f ,updateInterval), updateInterval);
		}
	}
	
	/// <summary>
	/// Opens the shop only for colliders that carry a Player, and only while the pause menu's
	/// hideGUI flag is false.
	/// </summary>
	public virtual void OnTriggerEnter(Collider col)
	{
		if(LevelStatus.pauseMenu.hideGUI || col.GetComponent<Player>() == null)
			return;
		else
			ShowShop(true);
	}
	
	/// <summary>
	/// Cancel takes a trading page back to Start and closes the shop from Start (see ShowShop); the
	/// rest of the method opens the shop through the touch object, which must exist and be active.
	/// </summary>
	public virtual void Update()
	{
		if(LevelStatus.pauseMenu.showShop && Input.GetButtonDown("Cancel"))
			ShowShop(false);
		
		if(touchObject == null || !touchObject.activeSelf)
			return;
		
		Ray ray = new Ray();
		RaycastHit hit = new RaycastHit();
		
		if(Input.touchCount == 0)
		{
			// Without touches, the Action button or the player's action flag casts a ray from the
			// player toward the touch object; the shop opens only if the first hit within
			// touchDistance is that object, so anything in between blocks it.
			if(Input.GetButtonDown("Action") || LevelStatus.player.action)
			{
				ray = new Ray(LevelStatus.playerObject.transform.position, touchObject.transform.position - LevelStatus.playerObject.transform.position);
				
				if(Physics.Raycast(ray, out hit, touchDistance) && hit.transform == touchObject.transform)
					ShowShop(true);
			}
		}
		else
		{	
			// On touch screens, each touch that began this frame is cast from the main camera, and
			// each one that hits the object's collider calls ShowShop(true).
			for(int i = 0; i < Input.touchCount; i++)
			{
				if(Input.GetTouch(i).phase == TouchPhase.Began)
				{
					ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
					
					if(Physics.Raycast(ray, out hit, touchDistance) && hit.collider == touchObject.GetComponent<Collider>())
						ShowShop(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Draws nothing while time is stopped or the shop flag is off.
	/// </summary>
	public virtual void OnGUI()
	{
		if(Time.timeScale == 0 || !LevelStatus.pauseMenu.showShop)
			return;
		
		switch(currentPage)
		{
			case ShopPage.Start:
				StartPage();
				break;
			case ShopPage.Buy:
				BuyGoods(seller);
				break;
			case ShopPage.Sell:
				BuyGoods(playerGoods);
				break;
			default:
				currentPage = ShopPage.Start;
				break;
		}
	}
	
	/// <summary>
	/// Landing page that shows the score and two buttons; each button picks Buy or Sell and builds
	/// that page's lists before the next GUI pass draws them.
	/// </summary>
	public virtual void StartPage()
	{
		BeginPage(LevelStatus.gameStatus.mainMenu.menuWidth*0.75f, LevelStatus.gameStatus.mainMenu.menuHeight*0.5f);
        
        GUILayout.FlexibleSpace();
		GUILayout.Label("Money: "+GameStatus.levelScore);
        GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
		if (GUILayout.Button("Buy Goods"))
		{
			currentPage = ShopPage.Buy;
			RecreateArrays();
		}
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Sell Goods"))
		{
			currentPage = ShopPage.Sell;
			RecreateArrays();
		}
        GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        
		EndPage();
	}
	
	/// <summary>
	/// Opens a centered layout area of the given size, in GUI units scaled by guiMult, which
	/// EndPage must close. With the "window" style the title goes in the window frame; otherwise it
	/// goes in a box inside the area.
	/// </summary>
	public virtual void BeginPage(float width, float height)
	{
		string windowTitle = string.Empty;
		
        if(LevelStatus.gameStatus.mainMenu.backGuiStyle == "window")
            windowTitle = currentPage == ShopPage.Buy ? "Buy Goods" : currentPage == ShopPage.Sell ? "Sell Goods" : "Select Action";
		
        if(LevelStatus.gameStatus.mainMenu.guiSkin != null)
            GUI.skin = LevelStatus.gameStatus.mainMenu.guiSkin;
        
        GUI.color = LevelStatus.gameStatus.mainMenu.guiColor;
        GUI.matrix = Matrix4x4.TRS(new Vector3(0,0,0), Quaternion.identity, Vector3.one * GameStatus.guiMult);
        
        // Tablets are always centered. Elsewhere, the height is cut when the screen is shorter
        // than height plus top padding, and the area is pinned at the top padding unless there is
        // room for padding above and below. Example: guiMult 1, screen 600, height 580, padding 20
        // gives fullHeight false (600 > 620 fails), height stays 580 (600 < 600 fails), and top is
        // 20.
        if(GameStatus.isTablet)
		    GUILayout.BeginArea(new Rect(Screen.width/(2*GameStatus.guiMult) - width*0.5f, Screen.height/(2*GameStatus.guiMult) - height*0.5f, width, height), windowTitle, LevelStatus.gameStatus.mainMenu.backGuiStyle);
        else
        {
            bool fullHeight = Screen.height/GameStatus.guiMult > height + GUI.skin.window.padding.top*2;
            
            if(Screen.height/GameStatus.guiMult < height + GUI.skin.window.padding.top)
                height = Screen.height/GameStatus.guiMult - GUI.skin.window.padding.top;
            
            GUILayout.BeginArea(new Rect(Screen.width/(2*GameStatus.guiMult) - width*0.5f, fullHeight ? Screen.height/(2*GameStatus.guiMult) - height*0.5f : GUI.skin.window.padding.top, width, height), windowTitle, LevelStatus.gameStatus.mainMenu.backGuiStyle);
        }
		
		if(LevelStatus.gameStatus.mainMenu.backGuiStyle != "window")
			GUILayout.Box(currentPage == ShopPage.Buy ? "Buy Goods" : currentPage == ShopPage.Sell ? "Sell Goods" : "Select Action");
        else
            GUILayout.Space(GUI.skin.window.padding.top);
	}
	
	/// <summary>
	/// Draws one trading page for either direction. The upper strip lists arr filtered by the
	/// toolbar tab, and the lower strip lists the cart. Clicking an upper tile moves one unit into
	/// the matching cart entry after capacity and money checks; clicking a lower tile moves one
	/// unit back. The method ends by summing the cart into amount and showing the totals.
	/// </summary>
	public virtual void BuyGoods(List<Goods> arr)
	{
        BeginPage(LevelStatus.gameStatus.shopGuiStyles.shopWidth, LevelStatus.gameStatus.shopGuiStyles.shopHeight);
        
		typeToolbarInt = GUILayout.Toolbar(typeToolbarInt, typeToolbarStrings);
		
		int i;
		bool areaEmpty = true;
		int price;
		
		bool onTab;
		float buttonWidth;
		GUIStyle marked = null;
		
		// Check if we can carry anymore food
		int totalFood = 0;
		
		bool noSpace = false;
		// Selling pays price times comission, while buying pays the full price.
		float finalComission = currentPage == ShopPage.Buy ? 1 : comission;
		
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
			
		GUILayout.BeginHorizontal();
		
		// On the Other tab of the Buy page, food carried plus food already in the cart is counted,
		// so the food cap can be checked on each click.
		if(currentPage == ShopPage.Buy && typeToolbarInt == 2)
		{
			totalFood = 0;
			for (i = 0; i < LevelStatus.player.inventory.Length; i++)
			{
				if (LevelStatus.player.inventory[i].inventoryType == PickupType.Food)
					totalFood += LevelStatus.player.inventory[i].amount;
			}
			
			foreach(Goods item in buyer)
				if (item.goodsType == PickupType.Food)
				{
					totalFood += item.amount;
				}
		}
		
		for(i=0; i<arr.Count; i++)
		{
			// The weapons tab shows only weapons for which FindPrimary returns their own index,
			// the ammo tab shows ammo, and the third tab shows every other type.
			onTab = typeToolbarInt == 0 ? arr[i].goodsType == PickupType.Weapon && arr[i].index == LevelStatus.player.FindPrimary(arr[i].index)  : typeToolbarInt == 1 ? arr[i].goodsType == PickupType.Ammo : arr[i].goodsType != PickupType.Weapon && arr[i].goodsType != PickupType.Ammo;
			
			if(onTab && arr[i].amount > 0)
			{
				areaEmpty = false;
				// A sold armor is priced by its remaining points: price 100 at 50 of 100 points
				// with comission 0.7 gives 100 * 0.5 * 0.7 = 35. Every other item costs its price
				// times finalComission, rounded.
				price = currentPage == ShopPage.Sell && arr[i].goodsType == PickupType.Armor ? Mathf.RoundToInt(arr[i].price * (arr[i].points/arr[i].maxPoints) * finalComission) : Mathf.RoundToInt(arr[i].price * finalComission);
				buttonWidth = typeToolbarInt != 0 ? LevelStatus.gameStatus.shopGuiStyles.buttonWidth :  LevelStatus.gameStatus.shopGuiStyles.buttonWidth * 2;
				
				GUILayout.BeginVertical(LevelStatus.gameStatus.shopGuiStyles.areaGuiStyle, GUILayout.Width(buttonWidth + GUI.skin.button.margin.left + GUI.skin.button.margin.right));
					
				if(GUILayout.Button(arr[i].texture, LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle, GUILayout.Width(buttonWidth), GUILayout.Height(LevelStatus.gameStatus.shopGuiStyles.buttonHeight)))
				{
					// Uses the cart total from the previous pass plus this price, so buying needs
					// score >= amount + price, and selling never checks money. Example: score 300,
					// cart 250 and price 60 give -10, which shows "Not enough money!".
					if(GameStatus.levelScore -(amount+price) >= 0 || currentPage == ShopPage.Sell)
					{
						// Visits every cart entry of the same type, but only the entry with the
						// same index changes.
						foreach(Goods item in buyer)
							if(item.goodsType == arr[i].goodsType)
							{
								noSpace = false;
								
								if(currentPage == ShopPage.Buy && item.goodsType == PickupType.Food)
									noSpace = totalFood >= LevelStatus.player.maxCarriedFood;
									
								if(item.index == arr[i].index)
								{
									if(currentPage == ShopPage.Buy)
									{
										// Buying caps: one weapon at most and only if not already
										// owned, ammo below max clips counting the cart, health
										// bags below the carry limit counting the cart, and one
										// armor only when none is worn. Food uses the total
										// counted above, and other types have no cap. Ammo
										// example: with clips 3 and max 5, a cart of 1 passes (4 <
										// 5) but a cart of 2 is refused.
										if(item.goodsType == PickupType.Weapon)
										{
											noSpace = item.amount >= 1 || LevelStatus.player.weapons[arr[i].index].hasWeapon;
										}
										else if(item.goodsType == PickupType.Ammo)
										{
											noSpace = item.amount + LevelStatus.player.weapons[arr[i].index].weapon.clips >= LevelStatus.player.weapons[arr[i].index].weaponMaxClips;									
										}
										else if(item.goodsType == PickupType.HealthBag)
										{
											noSpace = item.amount + LevelStatus.player.inventory[arr[i].index].amount >= LevelStatus.player.maxCarriedHealthBags;
										}
										else if(item.goodsType == PickupType.Armor)
										{
											noSpace = item.amount >= 1 || LevelStatus.player.playerHealth.hasArmor;
										}
									}
									
									if(!noSpace)
									{
										item.amount ++;	
										arr[i].amount --;
										// A price below the full rounded price marks a partly used
										// item, so its name gets the remaining percentage, such as
										// "Armor 50%".
										goodsName = price == Mathf.RoundToInt(arr[i].price * finalComission) ? arr[i].name : arr[i].name + " " + Mathf.RoundToInt(arr[i].points/arr[i].maxPoints*100) + "%";
									}
									else
										StartCoroutine(NotEnough("Can't carry more!"));
								}
							}
					}
					else
						StartCoroutine(NotEnough("Not enough money!"));
				}
				
				// Partly used items get a copy of the label style in the marked color.
				if(price != Mathf.RoundToInt(arr[i].price * finalComission))
				{
					marked = new GUIStyle(LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
					marked.normal.textColor = LevelStatus.gameStatus.shopGuiStyles.markedLabelColor;
				}
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(price.ToString(), price != Mathf.RoundToInt(arr[i].price * finalComission) ? marked : LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.FlexibleSpace();
				GUILayout.Label(arr[i].amount.ToString(), LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.EndHorizontal();
				
				GUILayout.EndVertical();
			}
		}
		
		if(areaEmpty)
		{
			GUILayout.FlexibleSpace();
			GUILayout.Label("Empty", LevelStatus.gameStatus.shopGuiStyles.emptySellGuiStyle);
			GUILayout.FlexibleSpace();
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndScrollView();
        GUILayout.FlexibleSpace();
		
		areaEmpty = true;
		buyerScrollPosition = GUILayout.BeginScrollView(buyerScrollPosition);
		GUILayout.BeginHorizontal();
		
		// The cart strip uses the same tab filter without the FindPrimary test. An entry gets its
		// price on the pass in which it first holds units, and entries on other tabs keep their
		// last price, so the total below covers every tab.
		for(i=0; i<buyer.Count; i++)
		{
			onTab = typeToolbarInt == 0 ? buyer[i].goodsType == PickupType.Weapon : typeToolbarInt == 1 ? buyer[i].goodsType == PickupType.Ammo : buyer[i].goodsType != PickupType.Weapon && buyer[i].goodsType != PickupType.Ammo;
			
			if(onTab && buyer[i].amount > 0)
			{
				areaEmpty = false;
				prices[i] = currentPage == ShopPage.Sell && buyer[i].goodsType == PickupType.Armor ? Mathf.RoundToInt(buyer[i].price * (buyer[i].points/buyer[i].maxPoints) * finalComission) : Mathf.RoundToInt(buyer[i].price * finalComission);
				buttonWidth = typeToolbarInt != 0 ? LevelStatus.gameStatus.shopGuiStyles.buttonWidth :  LevelStatus.gameStatus.shopGuiStyles.buttonWidth * 2;
				
				GUILayout.BeginVertical(LevelStatus.gameStatus.shopGuiStyles.areaGuiStyle, GUILayout.Width(buttonWidth + GUI.skin.button.margin.left + GUI.skin.button.margin.right));
					
				if(GUILayout.Button(buyer[i].texture, LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle, GUILayout.Width(buttonWidth), GUILayout.Height(LevelStatus.gameStatus.shopGuiStyles.buttonHeight)))
				{
					// Returns one unit to each source entry with the same type and index; this
					// direction has no capacity or money check.
					foreach(Goods item in arr)
					{
						if(item.goodsType == buyer[i].goodsType && item.index == buyer[i].index)
						{
							item.amount ++;
							buyer[i].amount --;
							goodsName = prices[i] == Mathf.RoundToInt(buyer[i].price * finalComission) ? buyer[i].name : buyer[i].name + " " + Mathf.RoundToInt(buyer[i].points/buyer[i].maxPoints*100) + "%";
						}
					}
				}
				
				if(prices[i] != Mathf.RoundToInt(buyer[i].price * finalComission))
				{
					marked = new GUIStyle(LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
					marked.normal.textColor = LevelStatus.gameStatus.shopGuiStyles.markedLabelColor;
				}
				
				GUILayout.BeginHorizontal();
				GUILayout.Label(prices[i].ToString(), prices[i] != Mathf.RoundToInt(buyer[i].price * finalComission) ? marked : LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.FlexibleSpace();
				GUILayout.Label(buyer[i].amount.ToString(), LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.EndHorizontal();
				
				GUILayout.EndVertical();	
			}
		}
		
		// The total spans all tabs: two ammo at 30 plus one weapon at 200 gives 260. Buying
		// subtracts it from the score, and selling adds it.
		amount = 0;
		
		for (i = 0; i < buyer.Count; i++)
		{
			if (buyer[i].amount > 0)
				amount += (prices[i] * buyer[i].amount);
		}
		
		if(areaEmpty)
		{
			GUILayout.FlexibleSpace();
			GUILayout.Label("Empty", LevelStatus.gameStatus.shopGuiStyles.emptySellGuiStyle);
			GUILayout.FlexibleSpace();
		}
		
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
		
        GUILayout.BeginHorizontal();
            
        // While a NotEnough message is active, it replaces the total, item name and money-left
        // row.
        if(!notEnough)
        {
            GUILayout.Label("Amount: " + amount);
            GUILayout.FlexibleSpace();
            GUILayout.Label(goodsName, LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle);
            GUILayout.FlexibleSpace();
            GUILayout.Label("Money left: " + (currentPage == ShopPage.Buy ? GameStatus.levelScore - amount : GameStatus.levelScore + amount));
        }
        else
        {
            GUILayout.FlexibleSpace();
            GUILayout.Label(notEnoughText);
            GUILayout.FlexibleSpace();
        }
        
        GUILayout.EndHorizontal();

		EndPage();
	}
	
	/// <summary>
	/// Closes the area opened by BeginPage, so it must follow every BeginPage. The Buy or Sell
	/// button appears only when the cart has entries and acts only on a nonzero total; Cancel on a
	/// trading page returns to Start, and Exit on Start closes the shop.
	/// </summary>
	public virtual void EndPage()
	{
		GUILayout.BeginHorizontal();
        
        GUILayout.FlexibleSpace();
        
        if(currentPage != ShopPage.Start && buyer.Count > 0)
		{
			if(GUILayout.Button(currentPage == ShopPage.Buy ? "Buy" : "Sell") && amount != 0)
            	Purchase();
            
            GUILayout.FlexibleSpace();
		}
			
		if(GUILayout.Button(currentPage != ShopPage.Start ? "Cancel" : "Exit"))
			ShowShop(false);
        
        GUILayout.FlexibleSpace();
			
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Closes in two stages. From Buy or Sell it clears all three lists and the item name and
	/// returns to Start, whatever start is, and only from Start does it open or close the shop.
	/// Opening records the bags script and its weapon slot for Purchase, closing sends Skip to the
	/// pause menu, and the cursor stays unlocked while the shop is open.
	/// </summary>
	public virtual void ShowShop(bool start)
	{
		bool shopping = true;
		
		if(currentPage != ShopPage.Start)
		{
			seller.Clear();
			buyer.Clear();
			playerGoods.Clear();
			goodsName = string.Empty;
			currentPage = ShopPage.Start;
		}
		else
		{
			if(start == shopping)
			{
				bagsScript = LevelStatus.player.GetComponent(typeof(CarringTheBags)) as CarringTheBags;
				
				if(bagsScript != null)
					bagsWeaponIndex = bagsScript.bagsWeaponIndex;
			}
			else
				LevelStatus.pauseMenu.SendMessage("Skip", SendMessageOptions.DontRequireReceiver);
			
			Screen.lockCursor = !start;
			LevelStatus.pauseMenu.showShop = start;
			LevelStatus.pauseMenu.HideGUI(start);
		}
	}
	
	/// <summary>
	/// Fills the price, maxPoints, full points, name and texture of each stock entry from the
	/// player's data for its type, so stock always appears in full condition. In-stock entries
	/// become seller items and, on Buy, zero-amount cart entries. It appends without clearing, and
	/// the lists are emptied whenever ShowShop leaves a trading page.
	/// </summary>
	public virtual void RecreateArrays()
	{
		int i;
		
		// Create sell options
		for(i=0; i<goods.Length; i++)
		{
			// Weapon and ammo read the weapon slot at index, armor and life read player health,
			// and every other type reads the inventory slot at index.
			goods[i].price = goods[i].goodsType == PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponPrice : goods[i].goodsType == PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoPrice : goods[i].goodsType == PickupType.Armor ? LevelStatus.player.playerHealth.armorPrice : goods[i].goodsType == PickupType.Life ? LevelStatus.player.playerHealth.lifePrice : LevelStatus.player.inventory[goods[i].index].price;
			goods[i].maxPoints = goods[i].goodsType == PickupType.Weapon || goods[i].goodsType == PickupType.Ammo || goods[i].goodsType == PickupType.Life ? 1 : goods[i].goodsType == PickupType.Armor ? LevelStatus.player.playerHealth.maxArmor : LevelStatus.player.inventory[goods[i].index].maxPoints;
			goods[i].points = (int)goods[i].maxPoints;
			goods[i].name = goods[i].goodsType == PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponName : goods[i].goodsType == PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoName : goods[i].goodsType == PickupType.Armor ? "Armor" : goods[i].goodsType == PickupType.Life ? "Life" : LevelStatus.player.inventory[goods[i].index].inventoryName;
			goods[i].texture = goods[i].goodsType == PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponTexture : goods[i].goodsType == PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoTexture : goods[i].goodsType == PickupType.Armor ? LevelStatus.player.playerHealth.armorTexture : goods[i].goodsType == PickupType.Life ? LevelStatus.player.playerHealth.lifeTexture : LevelStatus.player.inventory[goods[i].index].inventoryTexture;
			
			if(goods[i].amount > 0)
			{
				// seller is filled on both pages, because a sale adds the sold units to it in
				// Purchase.
				seller.Add(new Goods(goods[i].goodsType, goods[i].index, goods[i].amount, goods[i].price, goods[i].points, goods[i].maxPoints, goods[i].name ,goods[i].texture));
				
				if(currentPage == ShopPage.Buy)
					buyer.Add(new Goods(goods[i].goodsType, goods[i].index, 0, goods[i].price, goods[i].points, goods[i].maxPoints, goods[i].name ,goods[i].texture));
			}
		}
		
		if(currentPage == ShopPage.Sell)
		{
			for(i=0; i<LevelStatus.player.weapons.Length; i++)
			{
				if(LevelStatus.player.weapons[i].hasWeapon)
					playerGoods.Add(new Goods(PickupType.Weapon, i, 1, LevelStatus.player.weapons[i].weaponPrice, 1, 1, LevelStatus.player.weapons[i].weaponName, LevelStatus.player.weapons[i].weaponTexture));
				if(LevelStatus.player.weapons[i].weapon != null && LevelStatus.player.weapons[i].weapon.clips > 0)
					playerGoods.Add(new Goods(PickupType.Ammo, i, LevelStatus.player.weapons[i].weapon.clips, LevelStatus.player.weapons[i].ammoPrice, 1, 1, LevelStatus.player.weapons[i].ammoName, LevelStatus.player.weapons[i].ammoTexture));
			}
			
			int amountForSale;
			
			for(i=0; i<LevelStatus.player.inventory.Length; i++)
			{
				// A partly used inventory item keeps one unit back: amount 3 with points below
				// maxPoints offers 2 for sale.
				amountForSale = LevelStatus.player.inventory[i].amount;
				
				if(LevelStatus.player.inventory[i].points < LevelStatus.player.inventory[i].maxPoints)
					amountForSale --;
				
				if(amountForSale > 0)
					playerGoods.Add(new Goods(LevelStatus.player.inventory[i].inventoryType, i, amountForSale, LevelStatus.player.inventory[i].price, LevelStatus.player.inventory[i].points, LevelStatus.player.inventory[i].maxPoints, LevelStatus.player.inventory[i].inventoryName, LevelStatus.player.inventory[i].inventoryTexture));
			}
			
			// The current armor value becomes the points, so the sale price reflects wear.
			if(LevelStatus.player.playerHealth.hasArmor)
				playerGoods.Add(new Goods(PickupType.Armor, 0, 1, LevelStatus.player.playerHealth.armorPrice, (int)LevelStatus.player.playerHealth.armor, LevelStatus.player.playerHealth.maxArmor, "Armor", LevelStatus.player.playerHealth.armorTexture));
			
			// One life is always kept, so lives 3 offers 2.
			if(LevelStatus.player.playerHealth.lives > 1)
				playerGoods.Add(new Goods(PickupType.Life, 0, LevelStatus.player.playerHealth.lives-1, LevelStatus.player.playerHealth.lifePrice, 1, 1, "Life", LevelStatus.player.playerHealth.lifeTexture));
			
			foreach(Goods item in playerGoods)
			{
				if(item.amount > 0)
				{	
					buyer.Add(new Goods(item.goodsType, item.index, 0, item.price, item.points, item.maxPoints, item.name ,item.texture));
				}
			}
		}
		
		// Sized to the final cart, so BuyGoods can index prices by cart position.
		prices = new int[buyer.Count];
	}
	
	/// <summary>
	/// Applies each cart entry that holds units to the player, fixes the selected weapon, moves the
	/// score by amount, plays the sound and, on Sell, folds the sold units into seller. Stock that
	/// ran out is dropped, and goods is replaced with copies of what is left, so the stock carries
	/// over to later visits. ShowShop(false) then clears the lists and returns to Start.
	/// </summary>
	public virtual void Purchase()
	{
		int i;
		
		// The parameters
		// Generally when you buy equipment you automatically gear up with it and remove the old one
		// however if you are selling theese things can't be done
		// first parameter of bool is for the pick up of weapons
		// in the case of pick ups then yes always select the new weapon
		// the other bool is for buying and selling
		for (i = 0; i < buyer.Count; i++)
		{
			if(buyer[i].amount > 0)
			{
				if (buyer[i].goodsType == PickupType.Weapon)
					if (currentPage == ShopPage.Buy)
						LevelStatus.player.ActivateWeapon(buyer[i].index, true, LevelStatus.player.currentWeapon == buyer[i].index ? true : false);
					else
						LevelStatus.player.ActivateWeapon(buyer[i].index, false, false);
				else if (buyer[i].goodsType == PickupType.Ammo)
					if (currentPage == ShopPage.Buy)
						LevelStatus.player.weapons[buyer[i].index].weapon.clips += buyer[i].amount;
					else
						LevelStatus.player.weapons[buyer[i].index].weapon.clips -= buyer[i].amount;
				else if (buyer[i].goodsType == PickupType.Armor)
				{
					LevelStatus.player.playerHealth.hasArmor = currentPage == ShopPage.Buy;
					
					if(LevelStatus.player.playerHealth.armorObject != null)
						LevelStatus.player.playerHealth.armorObject.SetActive(currentPage == ShopPage.Buy);
					
					// Armor is reset to maxArmor on both buying and selling.
					LevelStatus.player.playerHealth.armor = LevelStatus.player.playerHealth.maxArmor;
				}
				else if (buyer[i].goodsType == PickupType.Life)
					if (currentPage == ShopPage.Buy)
						LevelStatus.player.playerHealth.lives += buyer[i].amount;
					else
						LevelStatus.player.playerHealth.lives -= buyer[i].amount;
				else
				{
					if (currentPage == ShopPage.Buy)
						LevelStatus.player.inventory[buyer[i].index].amount += buyer[i].amount;
					else
						LevelStatus.player.inventory[buyer[i].index].amount -= buyer[i].amount;
					
	                // SelectNextInventory runs after each inventory change.
	                LevelStatus.player.SelectNextInventory();
				}
			}
		}
		
		// Check for Carring the Bags but only if the bags are switched
		if (bagsScript != null && bagsScript.switched && LevelStatus.player.inventory[bagsScript.bagsInventoryIndex].amount <= 0)
			bagsScript.RemoveBags();
		
		// Check for weapon selection
		if (!LevelStatus.player.weapons[LevelStatus.player.currentWeapon].hasWeapon || LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon == null)
		{
			// Picks the highest-index owned weapon that has a weapon object and is not the bags
			// slot, then maps it through FindPrimary; if none qualifies, the old index goes
			// through the mapping.
			for (i = 0; i < LevelStatus.player.weapons.Length; i ++)
			{
				if ((LevelStatus.player.weapons[i].hasWeapon && LevelStatus.player.weapons[i].weapon != null) && i != bagsWeaponIndex)
					LevelStatus.player.currentWeapon = i;
			}
			
			// Check two handed weapons now
			LevelStatus.player.currentWeapon = LevelStatus.player.FindPrimary(LevelStatus.player.currentWeapon);
			
			LevelStatus.player.BroadcastMessage("SelectCurrentWeapon", LevelStatus.player.currentWeapon);
		}
		
		if (currentPage == ShopPage.Buy)
			GameStatus.levelScore -= amount;
		else
			GameStatus.levelScore += amount;
		
		if(this.audio != null && LevelStatus.gameStatus.shopGuiStyles.purchaseSound != null)
			this.audio.PlayOneShot(LevelStatus.gameStatus.shopGuiStyles.purchaseSound, AudioListener.volume);
		
		if (currentPage == ShopPage.Sell)
		{
			for (i = 0; i < buyer.Count; i++)
			{
				if (buyer[i].amount > 0)
				{
					bool isInArray = false;
					
					// Sold units go back into matching stock so the shop can sell them again, and
					// unmatched items are added as new stock.
					foreach(Goods item in seller)
					{
						if (item.goodsType == buyer[i].goodsType && item.index == buyer[i].index)
						{
							item.amount += buyer[i].amount;
							isInArray = true;
						}
					}
					
					if(!isInArray)
						seller.Add(new Goods(buyer[i].goodsType, buyer[i].index, buyer[i].amount, buyer[i].price, buyer[i].points, buyer[i].maxPoints, buyer[i].name ,buyer[i].texture));
				}
			}
		}
		
		// Walks backwards so RemoveAt does not skip the entry after a removed one.
		for (i = seller.Count - 1; i >= 0; i --)
		{
			if (seller[i].amount <= 0)
				seller.RemoveAt(i);
		}
		
		// Builds goods from new Goods objects, so later changes to seller entries do not alter it.
		goods = new Goods[seller.Count];
		
		for (i = 0; i < goods.Length; i ++)
		{
			goods[i] = new Goods(seller[i].goodsType, seller[i].index, seller[i].amount, seller[i].price, seller[i].points, seller[i].maxPoints, seller[i].name, seller[i].texture);
		}
		
		ShowShop(false);
	}
	
	/// <summary>
	/// Shows the text for one second of scaled time; a call made while a message is showing is
	/// dropped, not queued.
	/// </summary>
	public virtual IEnumerator NotEnough(string text)
	{
		if(notEnough)
				yield break;
		
		notEnough = true;
		goodsName = string.Empty;
		notEnoughText = text;
		
		yield return new WaitForSeconds(1);
		
		notEnough = false;
	}
	
	/// <summary>
	/// Shows the touch object only while the shop is closed and the current camera is within
	/// activeDistance; with no camera, the object is left as it is.
	/// </summary>
	public virtual void CheckLOD()
	{
		if (LevelStatus.currCamera == null)
			return;
		float distance = Vector3.Distance(touchObject.transform.position, LevelStatus.currCamera.position);
		
		touchObject.SetActive(!LevelStatus.pauseMenu.showShop && distance < activeDistance);
	}
	
	/// <summary>
	/// Hides the touch object, then forces Start before ShowShop(false) so an open shop fully
	/// closes rather than only leaving the trading page, and stops the CheckLOD polling.
	/// </summary>
	public virtual void OnDisable()
	{
		if(touchObject != null)
			touchObject.SetActive(false);
		
		if(LevelStatus.pauseMenu.showShop)
		{
			currentPage = ShopPage.Start;
			ShowShop(false);
		}
		
		CancelInvoke();
	}
	
	public virtual void Main()
	{}
}
