/*
 * Drives the shop through its on-screen controls. Each test loads a player holding gun 1, with gun
 * 2 and the medkit priced, plus a Shop. It opens the shop by trigger, the Action key or ShowShop,
 * then clicks through the buy and sell menus by control text. It checks the money in
 * GameStatus.levelScore, the player's weapons and inventory, and what is left in the shop's goods.
 */
using UnityEngine;
using Xunit;

public class ShopTests : SceneTest
{
	static Shop shop;

	// The player holds gun 1 with 250 money; the shop sells gun 2, ammo for gun 1, medkits and armour.
	static Player Shopping(params Goods[] goods)
	{
		Player player = null;
		Load(() =>
		{
			player = Level.Build(2);
			Level.Own(player, 1);
			player.weapons[2].weaponPrice = 150;
			player.inventory[0].price = 40;
			shop = new GameObject("Shop", typeof(BoxCollider), typeof(Shop)).GetComponent<Shop>();
			shop.goods = goods.Length > 0 ? goods : new Goods[] { Stock(PickupType.Weapon, 2, 1), Stock(PickupType.Ammo, 1, 5), Stock(PickupType.HealthBag, 0, 3), Stock(PickupType.Armor, 0, 1) };
		});
		Host.Frames(2);
		// Set only after the scene's first frames have run; the menu's Money line reads this
		// value.
		GameStatus.levelScore = 250;
		return player;
	}

	static Goods Stock(PickupType type, int index, int amount) { return new Goods(type, index, amount, 0, 0, 0, null, null); }

	static void Click(params string[] texts)
	{
		// Two frames after each click let the menu redraw before the next control is looked up by
		// its text.
		foreach (string text in texts) { Host.Click(text); Host.Frames(2); }
	}

	static bool Shows(string text) { return Host.Controls.Exists(c => c.text == text); }

	[Fact]
	public void Shop_open_close()
	{
		Player player = Shopping();
		Host.Trigger(shop.gameObject, player.gameObject);
		Host.Frames(1);
		Assert.True(LevelStatus.pauseMenu.showShop && LevelStatus.pauseMenu.hideGUI);
		Assert.False(Screen.lockCursor);
		Assert.True(Shows("Money: 250") && Shows("Buy Goods") && Shows("Sell Goods") && Shows("Exit"));
		Click("Buy Goods");
		Assert.True(Shows("Buy Goods") && Shows("Cancel"));
		Host.Press("Cancel");
		Host.Frames(1);
		Assert.True(Shows("Select Action"));
		Click("Exit");
		Assert.False(LevelStatus.pauseMenu.showShop || LevelStatus.pauseMenu.hideGUI);
		Assert.True(Screen.lockCursor);
		// With the GUI hidden, touching the shop again does not open it.
		LevelStatus.pauseMenu.HideGUI(true);
		Host.Trigger(shop.gameObject, player.gameObject);
		Host.Frames(1);
		Assert.False(LevelStatus.pauseMenu.showShop);
	}

	[Fact]
	public void Shop_opens_from_its_touch_object_within_reach()
	{
		Player player = Shopping();
		GameObject terminal = new GameObject("Terminal", typeof(BoxCollider));
		terminal.transform.position = new Vector3(0, 0, 3);
		// The touch object is assigned while the component is disabled and then re-enabled, so
		// whatever the shop sets up on enable sees the terminal.
		shop.enabled = false;
		shop.touchObject = terminal;
		shop.enabled = true;
		// Running 60 frames with no camera must not throw; NoExceptions checks this at the end.
		LevelStatus.currCamera = null;
		Host.Frames(60);
		LevelStatus.currCamera = player.camTransform;
		Host.Frames(60);
		Assert.True(terminal.activeSelf);
		Host.Press("Action");
		Host.Frames(1);
		Assert.True(LevelStatus.pauseMenu.showShop);
		Host.Frames(60);
		Assert.False(terminal.activeSelf);
		Host.Press("Cancel");
		// At z -10 the player is 13 from the terminal at z 3, out of reach, so the shop closes and
		// the terminal hides.
		player.transform.position = new Vector3(0, 0, -10);
		Host.Frames(60);
		Assert.False(LevelStatus.pauseMenu.showShop || terminal.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Buy_sell_and_purchase()
	{
		Player player = Shopping();
		shop.ShowShop(true);
		Click("Buy Goods", "Gun2", "Ammo", "Ammo1", "Other", "Medkit");
		// The basket of gun 2, one ammo pack and a medkit totals 200, leaving 50 of 250. With the
		// gun at 150 and the medkit at 40, the ammo pack costs 10.
		Assert.True(Shows("Amount: 200") && Shows("Medkit") && Shows("Money left: 50"));
		Click("Buy");
		Assert.Equal(50, GameStatus.levelScore);
		Assert.True(player.weapons[2].hasWeapon);
		Assert.Equal(3, player.weapons[1].weapon.clips);
		Assert.Equal(1, player.inventory[0].amount);
		Assert.Equal(1, player.currentWeapon);
		Assert.True(Shows("Select Action"));
		// A fourth, empty weapon slot is added before selling, so the sell menus run with a slot
		// that holds no weapon.
		System.Array.Resize(ref player.weapons, 4);
		player.weapons[3] = new Weapons();
		Click("Sell Goods", "Weapon", "Gun1", "Ammo", "Ammo1");
		// Selling gun 1 and one ammo pack brings in 77, so 50 becomes 127; the clips bought above
		// drop back from 3 to 2.
		Assert.True(Shows("Amount: 77") && Shows("Money left: 127"));
		Click("Sell");
		Assert.Equal(127, GameStatus.levelScore);
		Assert.False(player.weapons[1].hasWeapon);
		Assert.Equal(2, player.weapons[1].weapon.clips);
		Assert.Equal(2, player.currentWeapon);
		Assert.True(player.weapons[2].weapon.gameObject.activeSelf && !player.weapons[1].weapon.gameObject.activeSelf);
		Click("Buy Goods", "Weapon");
		Assert.True(Shows("Gun1"));
		NoExceptions();
	}

	[Fact]
	public void Shop_refuses_what_cannot_be_paid_or_carried()
	{
		Player player = Shopping(Stock(PickupType.Weapon, 1, 1), Stock(PickupType.Ammo, 1, 5), Stock(PickupType.HealthBag, 0, 3), Stock(PickupType.Armor, 0, 1));
		player.weapons[1].weaponMaxClips = 3;
		GameStatus.levelScore = 150;
		shop.ShowShop(true);
		Click("Buy Goods", "Gun1");
		Assert.True(Shows("Can't carry more!"));
		Host.Frames(55);
		Click("Ammo", "Ammo1", "Ammo1");
		Assert.True(Shows("Can't carry more!"));
		Host.Frames(55);
		Click("Other", "Medkit", "Medkit", "Medkit");
		Assert.True(Shows("Can't carry more!"));
		Host.Frames(55);
		Click("Armor");
		Assert.True(Shows("Not enough money!"));
		Host.Frames(55);
		// Only accepted items stay in the basket. 90 is one ammo pack at 10 plus two medkits at
		// 40; the gun, the second pack, the third medkit and the armour were refused.
		Assert.True(Shows("Amount: 90"));
		Click("Cancel", "Buy Goods", "Buy");
		Assert.Equal(150, GameStatus.levelScore);
	}

	[Fact]
	public void Sold_out_goods_leave_the_stock()
	{
		Player player = Shopping(Stock(PickupType.Weapon, 2, 1), Stock(PickupType.Ammo, 1, 1), Stock(PickupType.HealthBag, 0, 3));
		shop.ShowShop(true);
		Click("Buy Goods", "Gun2", "Ammo", "Ammo1", "Buy");
		// Gun 2 and the single ammo pack are bought out, so both entries leave the goods array.
		Assert.Single(shop.goods);
		Assert.Equal(PickupType.HealthBag, shop.goods[0].goodsType);
	}
}
