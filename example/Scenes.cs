// The game's two scenes, built in code as the Unity player builds them from its scene files: each
// script where its callers look for it, with the values an inspector would give (shared/scenes.md).
using System.Linq;
using System.Reflection;
using AssemblyCSharp;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		// Engine.Scenes maps a level name to the builder run when it loads; the level named
		// TestScene is built by BuildGameScene.
		Engine.Scenes["MenuScene"] = BuildMenuScene;
		Engine.Scenes["TestScene"] = BuildGameScene;
	}

	static GameObject Make(string name, Component parent = null, Vector3 position = default(Vector3))
	{
		GameObject g = new GameObject(name);
		// The parent is set before localPosition, so the position is relative to the parent; with
		// no parent it is a world position.
		if (parent)
			g.transform.parent = parent.transform;
		g.transform.localPosition = position;
		return g;
	}

	static T Make<T>(string name, Component parent = null, Vector3 position = default(Vector3)) where T : Component
	{
		return Make(name, parent, position).AddComponent<T>();
	}

	static T WithRenderer<T>(string name, Component parent = null, Vector3 position = default(Vector3)) where T : Component
	{
		// The MeshRenderer goes on before T, so the object already has a renderer when T is added.
		GameObject g = Make(name, parent, position);
		g.AddComponent<MeshRenderer>();
		return g.AddComponent<T>();
	}

	// Settings, Globals and the rest are kept across scenes: they come up with the first menu scene.
	static void KeptObjects()
	{
		// The menu builder calls this only while no Settings exists, so returning to the menu does
		// not make second copies.
		Make<Settings>("Settings");
		Globals globals = Make<Globals>("Globals");
		// Every public GUIStyle field of Globals gets a fresh empty style.
		foreach (FieldInfo f in typeof(Globals).GetFields().Where(f => f.FieldType == typeof(GUIStyle)))
			f.SetValue(globals, new GUIStyle());
		AudioManager audio = Make<AudioManager>("AudioManager");
		foreach (FieldInfo f in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
			f.SetValue(audio, new AudioClip { name = f.Name, length = f.Name.Contains("Background") ? 120 : 1 });
		Make<Highscores>("Highscores");
		Make<MissionTracker>("MissionTracker");
		WithRenderer<LoadingScreen>("LoadingScreen");
		Make<TapjoyCurrencyManager>("TapjoyCurrencyManager");
	}

	static T AddScreen<T>(Menu menu, string name, ScreenType type) where T : MenuScreen
	{
		// The screen is a child of the menu, which is how Host's ShownButtons finds it through
		// GetComponentsInChildren.
		T screen = Make<T>(name, menu);
		screen.Type = type;
		return screen;
	}

	// A button waits off screen, right of its place, until its screen is shown.
	static AnimatedButton Button(Component screen, string name, ButtonType action, float x, float y,
		string text = null, float width = 220, float height = 56)
	{
		// The 0.5 offset matches the Destination + 0.5 that Host treats as arrived; the extra 2 on
		// x puts the start to the right. Example: a button at x 0 starts at 2.5 and arrives at
		// 0.5.
		GameObject g = Make(name, screen, new Vector3(x + 2.5f, y + 0.5f, 0.5f));
		g.transform.localScale = Vector3.zero;
		GUITexture texture = g.AddComponent<GUITexture>();
		texture.texture = Resources.Load("Textures/Menu/Button") as Texture;
		// The inset is centred on the object's point: a width of 220 spans -110 to 110.
		texture.pixelInset = new Rect(-width / 2, -height / 2, width, height);
		AnimatedButton button = g.AddComponent<AnimatedButton>();
		button.Destination = new Vector3(x, y, 0);
		button.Action = action;
		// Only null falls back to the name; an empty string stays empty, as on the colour buttons
		// and money labels.
		button.Text = text ?? name;
		button.ShowText = true;
		return button;
	}

	// A screen of buttons in a column, and Back when it has one.
	static void Column(Menu menu, ScreenType type, bool back, params ButtonType[] actions)
	{
		MenuScreen screen = AddScreen<MenuScreen>(menu, type.ToString(), type);
		for (int i = 0; i < actions.Length; i++)
			Button(screen, actions[i].ToString(), actions[i], 0, 0.22f - i * 0.14f);
		if (back)
			Back(screen);
	}

	static AnimatedButton Back(MenuScreen screen, ButtonType action = ButtonType.Back)
	{
		// Sits bottom left and is 160 wide. The action parameter lets a screen give its back
		// button another action, such as BackToMain.
		return Button(screen, action.ToString(), action, -0.38f, -0.4f, null, 160);
	}

	static AnimatedButton[] ColorButtons(MenuScreen screen, ButtonType first)
	{
		return Enumerable.Range(0, 3).Select(i => Button(screen, "Color" + i,
			first == ButtonType.None ? first : first + i, -0.1f + i * 0.1f, -0.2f, "", 60, 60)).ToArray();
	}

	static Transform[] RacerModels(Component parent)
	{
		// Each model sits 5 along z from its parent.
		return Enumerable.Range(0, 3).Select(i => Make<MeshRenderer>("RacerModel" + i, parent, new Vector3(0, 0, 5)).transform).ToArray();
	}

	static Color Hue(float hue, float shade)
	{
		// A piecewise-linear hue wheel scaled by shade. Example: hue 0 gives h 0, so r = clamp(2)
		// = 1, g = 0, b = 0 (red). Hue 1/3 gives h 2, so r = 0, g = 1, b = 0 (green).
		float h = hue * 6;
		return new Color(Mathf.Clamp(Mathf.Abs(h - 3) - 1, 0, 1), Mathf.Clamp(2 - Mathf.Abs(h - 2), 0, 1),
			Mathf.Clamp(2 - Mathf.Abs(h - 4), 0, 1)) * shade;
	}

	static void BuildMenuScene()
	{
		// Settings exists only after a first menu build, because the kept objects stay across
		// scenes.
		if (!Object.FindObjectOfType(typeof(Settings)))
			KeptObjects();
		WithRenderer<MenuBackground>("MenuBackground");
		Menu menu = Make<Menu>("Menu");
		menu.PopUpTexture = new Texture2D();

		Column(menu, ScreenType.Main, false, ButtonType.Play, ButtonType.Settings, ButtonType.Highscore);
		Column(menu, ScreenType.Settings, true, ButtonType.Audio, ButtonType.Controls, ButtonType.ChangeName);
		Column(menu, ScreenType.Audio, true, ButtonType.BGMToggle, ButtonType.SFXToggle);
		Column(menu, ScreenType.Controls, true, ButtonType.TiltToggle, ButtonType.CalibrateSettings);
		Column(menu, ScreenType.CalibrationScreen, true, ButtonType.Calibrate);

		NameChangeScreen names = AddScreen<NameChangeScreen>(menu, "ChangeNameScreen", ScreenType.ChangeNameScreen);
		names.NameChangeTextFieldStyle = new GUIStyle();
		names.SaveButtonStyle = new GUIStyle();
		Back(names);

		Back(AddScreen<HighscoreScreen>(menu, "Highscore", ScreenType.Highscore));

		SelectVehicleScreen vehicles = AddScreen<SelectVehicleScreen>(menu, "VehicleSelection", ScreenType.VehicleSelection);
		vehicles.RacerModels = RacerModels(vehicles);
		vehicles.RacerUnlockBadgesRequired = new[] { 200, 400, 0 };
		vehicles.lockedLabel = Make<GUIText>("LockedLabel", vehicles, new Vector3(0.5f, 0.8f, 0));
		Button(vehicles, "PreviousVehicle", ButtonType.PreviousVehicle, -0.4f, 0.1f, "<", 80);
		Button(vehicles, "NextVehicle", ButtonType.NextVehicle, 0.4f, 0.1f, ">", 80);
		AnimatedButton[] racerColors = ColorButtons(vehicles, ButtonType.SelectFirstColor);
		vehicles.firstColorButton = racerColors[0];
		vehicles.secondColorButton = racerColors[1];
		vehicles.thirdColorButton = racerColors[2];
		Button(vehicles, "Garage", ButtonType.Garage, -0.13f, -0.4f, null, 160);
		Button(vehicles, "Shop", ButtonType.Shop, 0.12f, -0.4f, null, 160);
		Button(vehicles, "BeginRace", ButtonType.BeginRace, 0.37f, -0.4f, "Begin Race", 160);
		Back(vehicles);

		ColorScreen colors = AddScreen<ColorScreen>(menu, "ColorScreen", ScreenType.ColorScreen);
		for (int i = 0; i < colors.Colors.Length; i++)
			colors.Colors[i] = Hue(i / 6 / 8f, 1 - i % 6 * 0.15f);
		Button(colors, "Back", ButtonType.Back, -0.46f, 0.45f, null, 56, 40);

		ShopScreen shop = AddScreen<ShopScreen>(menu, "Shop", ScreenType.Shop);
		// The money label is a None-action button with empty text, kept so the screen can set it.
		shop.moneyLabel = Button(shop, "MoneyLabel", ButtonType.None, 0, -0.4f, "", 240);
		Button(shop, "GetCredits", ButtonType.GetCredits, 0.35f, -0.4f, "Get Credits", 160);
		Back(shop);

		GetMoneyScreen credits = AddScreen<GetMoneyScreen>(menu, "GetCreditsScreen", ScreenType.GetCreditsScreen);
		credits.moneyLabel = Button(credits, "MoneyLabel", ButtonType.None, 0, -0.4f, "", 240);
		Button(credits, "ShowOffers", ButtonType.ShowOffers, 0.35f, -0.4f, "Free Credits", 160);
		Back(credits, ButtonType.BackToMain);

		GarageScreen garage = AddScreen<GarageScreen>(menu, "Garage", ScreenType.Garage);
		garage.RacerModels = RacerModels(garage);
		AnimatedButton[] garageColors = ColorButtons(garage, ButtonType.None);
		garage.firstColorButton = garageColors[0];
		garage.secondColorButton = garageColors[1];
		garage.thirdColorButton = garageColors[2];
		Back(garage);
	}

	// A piece of the track, on the tube's wall (radius 8.5) at the given angle.
	static T Piece<T>(string name, Component section, float z, float angle, string tag, bool trigger) where T : InGameObject
	{
		// Rotates the floor point (0, -8.5) about z. Angle 0 is the bottom, 90 gives (8.5, 0), 180
		// the top and 270 (-8.5, 0); these match the angles Host prints.
		GameObject g = Make(name, section, Quaternion.Euler(0, 0, angle) * new Vector3(0, -8.5f, z));
		g.tag = tag;
		g.AddComponent<MeshRenderer>();
		// The collider is added before T, with its trigger flag set.
		g.AddComponent<Collider>().isTrigger = trigger;
		return g.AddComponent<T>();
	}

	// Half of the tube: sections of 150 m, one of which TrackNode deals at random.
	static TrackNode Track(string name, float z, params string[] sections)
	{
		TrackNode root = Make<TrackNode>(name, null, new Vector3(0, 0, z));
		for (int s = 0; s < sections.Length; s++) {
			string p = sections[s] + ".";
			TrackNode section = Make<TrackNode>(p + "Section", root);
			// Only the first section of each half has RandomRotation set.
			section.RandomRotation = s == 0;
			// Along each section the pieces sit at z 30, 50, 70, 90 and 110, then coins every 3 m
			// from 123 to 150.
			Piece<Obstacle>(p + "Obstacle", section, 30, 0, "Obstacle", true);
			RotatingObstacle rotating = Piece<RotatingObstacle>(p + "RotatingObstacle", section, 50, 90, "Obstacle", true);
			for (int t = 1; t <= 2; t++) {
				// The two triggers are children of the rotating obstacle, at local y 2 and 4, so
				// they move with it.
				GameObject trigger = Make(p + "Trigger" + t, rotating, new Vector3(0, 2 * t, 0));
				trigger.tag = "Obstacle";
				trigger.AddComponent<Collider>().isTrigger = true;
				trigger.AddComponent<PrimitiveTrigger>();
			}
			// The wall has a solid collider rather than a trigger, and no tag.
			Piece<Wall>(p + "Wall", section, 70, 180, "Untagged", false);
			Piece<SlowMotionPad>(p + "SlowMotionPad", section, 90, 0, "Untagged", true);
			Piece<PowerUp>(p + "PowerUp", section, 110, 270, "PowerUp", true);
			for (int c = 1; c <= 10; c++)
				Piece<Coin>(p + "Coin" + c, section, 120 + 3 * c, 0, "Untagged", true);
		}
		return root;
	}

	static ParticleSystem Particles(string name, Component parent)
	{
		return Make<ParticleSystem>(name, parent);
	}

	static T HudButton<T>(string name, float y) where T : ValueButton
	{
		T button = WithRenderer<T>(name);
		button.ScreenPosition = new Vector2(0.8f, y);
		return button;
	}

	static void BuildGameScene()
	{
		// The halves start at z 0 and 200; the start zone lies 10 m into the first.
		TrackNode one = Track("tunnelRootNodeOne", 0, "C", "D");
		Piece<StartZone>("StartZone", one, 10, 0, "Untagged", true);
		TrackNode two = Track("tunnelRootNodeTwo", 200, "A", "B");

		Effects effects = Make<Effects>("Effects");
		effects.coinFlash = Particles("CoinFlash", effects);
		effects.coinEffect = Particles("CoinEffect", effects);
		effects.fullscreenFlash = Particles("FullscreenFlash", effects);
		effects.CoinColors = new[] { new Color(1, 0.85f, 0), new Color(1, 0.5f, 0), new Color(1, 0.2f, 0.6f), new Color(0.3f, 1, 0.3f) };
		effects.TrackColors = new[] { new Color(0, 0.8f, 1), new Color(0.6f, 0.2f, 1), new Color(1, 0.3f, 0.2f) };
		effects.DirectionalLight = Make<Light>("DirectionalLight");
		effects.MaterialsToColor = new[] { new Material(), new Material() };
		effects.CoinIcon = new Material();
		effects.CoinBar = new Material();
		effects.Coins = new Material();
		effects.FullScreenShader = new Material();

		// DistanceLabel starts before the racer counts its first tube.
		DistanceLabel distance = Make<GUIText>("DistanceLabel", null, new Vector3(0.5f, 0.95f, 0)).gameObject.AddComponent<DistanceLabel>();
		// Camera z -12 with the racer at z 0 means FollowerCamera's Start measures an offset of
		// -12, so the camera stays 12 m behind.
		FollowerCamera camera = Make<FollowerCamera>("Camera", null, new Vector3(0, 0, -12));
		// The racer starts on the floor of the tube, which Host reports as 0° and 8.5 m.
		GameObject racerObject = Make("Racer", null, new Vector3(0, -8.5f, 0));
		racerObject.tag = "Player";
		Rigidbody body = racerObject.AddComponent<Rigidbody>();
		body.mass = 200;
		// Rigidbody.Move scales velocity by 1 - drag*step each step: about 0.967 at 1/60 s with
		// drag 2. A mass of 200 divides every relative force.
		body.drag = 2;
		racerObject.AddComponent<Collider>();
		Transform[] models = RacerModels(racerObject.transform);
		// Every model gets two exhaust particle systems and two trails.
		foreach (Transform model in models) {
			for (int i = 1; i <= 2; i++) {
				Particles("Exhaust" + i, model);
				Make<LineRenderer>("Trail" + i, model);
			}
		}
		CountDown countDown = Make<CountDown>("CountDown", racerObject.transform);
		PowerUpButton left = Make<PowerUpButton>("LeftPowerUpButton", null, new Vector3(0.1f, 0.5f, 0));
		PowerUpButton right = Make<PowerUpButton>("RightPowerUpButton", null, new Vector3(0.9f, 0.5f, 0));
		Shockwave shockwave = WithRenderer<Shockwave>("Shockwave");
		shockwave.gameObject.AddComponent<Collider>().isTrigger = true;
		shockwave.gameObject.AddComponent<ParticleSystem>();
		shockwave.hitEffect = Particles("HitEffect", shockwave);
		shockwave.followerCam = camera;
		shockwave.timeToLive = 1.5f;

		RacerBehaviour racer = racerObject.AddComponent<RacerBehaviour>();
		racer.RacerModels = models;
		racer.countDown = countDown;
		racer.camera = camera;
		racer.leftPowerupButton = left;
		racer.rightPowerupButton = right;
		racer.shockwave = shockwave;
		racer.distanceLabel = distance;
		racer.tunnelRootNodeOne = one;
		racer.tunnelRootNodeTwo = two;
		racer.initialSpeed = 1.2f;
		racer.collisionSparks = Particles("CollisionSparks", racer);
		racer.collisionFlash = Particles("CollisionFlash", racer);
		racer.collisionFlames = Particles("CollisionFlames", racer);
		racer.boostStarField = Particles("BoostStarField", racer);
		racer.jumpPadParticles = Particles("JumpPadParticles", racer);
		racer.fullScreenFlash = Particles("FullScreenFlash", racer);
		racer.shieldParticleSystem = Particles("ShieldParticles", racer);
		// Set here because the racer is created after the shockwave.
		shockwave.owner = racer;
		effects.Racer = racer.transform;

		HUD hud = Make<HUD>("HUD");
		// Empty arrays rather than null.
		hud.valueIcons = new ValueIcon[0];
		hud.valueCircles = new ValueCircle[0];
		hud.HUDMaterial = new Material();
		hud.controlOverlay = Make<ControlOverlay>("ControlOverlay", hud, new Vector3(0.5f, 0.15f, 0));
		hud.controlOverlay.colorOfBar = new Color(1, 1, 1, 0.4f);
		CoinDisplay coins = WithRenderer<CoinDisplay>("CoinDisplay");
		coins.AnimatedCoinMaterial = effects.CoinIcon;
		coins.CoinBarMaterial = effects.CoinBar;
		coins.moneyDisplay = Make<GUIText>("Money", coins, new Vector3(0.12f, 0.95f, 0));
		// The chained assignment gives the coin display and the racer the same label.
		coins.MoneyMultiplierLabel = racer.MoneyMultiplierLabel = Make<GUIText>("MoneyMultiplier", coins, new Vector3(0.12f, 0.9f, 0));
		HealthDisplay health = WithRenderer<HealthDisplay>("HealthDisplay");
		health.AnimatedIconMaterial = new Material();
		health.HealthBarMaterial = new Material();
		health.HealthLabel = Make<GUIText>("Health", health, new Vector3(0.88f, 0.95f, 0));
		WithRenderer<ShieldEffect>("ShieldEffect", racer);
		HudButton<BoostButton>("BoostButton", -0.3f);
		HudButton<ShieldButton>("ShieldButton", 0);
		HudButton<SlowmotionButton>("SlowmotionButton", 0.3f);

		InGameMenu menu = Make<InGameMenu>("InGameMenu");
		menu.PopUpTexture = new Texture2D();
		// The screen shown from the start shows its buttons at its Start: they start before it.
		GameObject inGame = Make("InGame", menu);
		Button(inGame.transform, "Pause", ButtonType.Pause, -0.42f, 0.42f, null, 120);
		// The InGame screen holds only the Pause button, placed at top left.
		inGame.AddComponent<MenuScreen>().Type = ScreenType.InGame;

		Column(menu, ScreenType.InGamePause, false, ButtonType.Resume, ButtonType.InGameSettings, ButtonType.Restart, ButtonType.BackToMain);
		Column(menu, ScreenType.InGameSettings, true, ButtonType.InGameAudio, ButtonType.InGameControls);
		Column(menu, ScreenType.InGameAudio, true, ButtonType.BGMToggle, ButtonType.SFXToggle);
		Column(menu, ScreenType.InGameControls, true, ButtonType.TiltToggle, ButtonType.Calibrate);

		GameOverScreen over = AddScreen<GameOverScreen>(menu, "GameOver", ScreenType.GameOver);
		over.gameOverLabel = Make<GUIText>("GameOverLabel", over, new Vector3(0.5f, 0.9f, 0));
		// Alpha 0 keeps the label out of Host's screen report until its colour is raised.
		over.gameOverLabel.color = new Color(1, 1, 1, 0);
		over.MainMenuButton = Button(over, "MainMenu", ButtonType.BackToMain, -0.2f, -0.42f, "Main Menu");
		over.TryAgainButton = Button(over, "TryAgain", ButtonType.Restart, 0.2f, -0.42f, "Try again");
	}
}
