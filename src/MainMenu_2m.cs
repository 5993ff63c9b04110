/*
 * Drives the main menu of an American-football game. It runs a rotating carousel of menu windows
 * with left and right arrows, stacked pop-ups and side sub-windows, and account sign-in through
 * NPBinding game services. It also handles player and team-uniform customization, lifetime
 * statistics, online leaderboards, settings saved with ES2 and a scrolling announcement ticker.
 * ToggleMenu(true) runs each time the menu is shown: it starts auto sign-in, ads, the carousel
 * intro, announcements and the team preview, while ToggleMenu(false) hands control to the match.
 * Window changes are LeanTween animations in coroutines that share the ui.inTransition flag, so
 * input during an animation is dropped. Data comes from singletons such as TeamConfig_2m,
 * TeamManager_2m, AccountManager_2m, StatsLifetime_2m and UtilityManager_2m, and leaderboard and
 * announcement JSON arrives through the public Show and Start methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VacuumShaders.TextureAdjustments;
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using Crosstales.BadWord;
using Debug = UnityEngine.Debug;

/// <summary>
/// Single menu controller: the public methods are UI entry points, and the nested serializable
/// classes at the end group the widget references they write to.
/// </summary>
public class MainMenu_2m : MonoBehaviour {
	/// <summary>
	/// Set in Awake so other scripts can reach the menu from their Start methods; the last instance
	/// to wake replaces any earlier one.
	/// </summary>
	public static MainMenu_2m instance;
	public Camera menuCam;
	public GameManager_2m gameManager;
	public UniformManager_2m uniformManager;
	public Canvas menuCanvas;
	public AdManager_2m adManager;
	/// <summary>
	/// Both are fetched from this GameObject in Start. ToggleMenu dereferences audioListener, so it
	/// depends on Start having run first.
	/// </summary>
	AudioListener audioListener;
	AudioSource audioSource;
	public GameObject notificationWindow;
	public TextMeshProUGUI notification;
	public GameObject purchaseNoAds;
	public GameObject volumeGrass;
	public GameObject normalGrass;
	public GameObject stadium;
	public GameObject flares;

	/// <summary>
	/// Ticker labels built by RunAnnouncementsQueue, one per announcement and in the same order as
	/// announcements, rebuilt on each StartAnnouncemments call.
	/// </summary>
	[HideInInspector]public List<TextMeshProUGUI> announcementQueue = new List<TextMeshProUGUI>();

	/// <summary>
	/// True from ToggleMenu(true) until ToggleMenu(false); the announcement coroutines poll it and
	/// stop once it turns false.
	/// </summary>
	[HideInInspector]bool onMenu;
	[HideInInspector]bool windowOpen;
	/// <summary>
	/// While true, CloseWindow refuses to close anything, so a notification opened with wait stays
	/// on screen until this is set back to false.
	/// </summary>
	[HideInInspector]public bool isWaiting;
	[HideInInspector]bool statusOpen;
	/// <summary>
	/// Mirrors the saved autoSignIn key and the fillCenter of ui.autoSignIn; when true, showing the
	/// menu starts a sign-in if the local user is not yet authenticated.
	/// </summary>
	[HideInInspector]bool autoSignIn;
	/// <summary>
	/// Filled from JSON by StartAnnouncemments; RunAnnouncementsQueue makes one ticker label per
	/// entry.
	/// </summary>
	[HideInInspector]public Announcements[] announcements;
	/// <summary>
	/// Template label cloned for each announcement; each clone copies its parent, position,
	/// rotation and scale.
	/// </summary>
	[HideInInspector]public GameObject _announcement;
	/// <summary>
	/// Inspector-wired groups of widget references, one per menu area; their fields are declared by
	/// the nested classes at the end of this class.
	/// </summary>
	[SerializeField]public UI ui = new UI();
	[SerializeField]public Customize customize = new Customize();
	[SerializeField]public CustomizeTeam team;
	[SerializeField]public Achievements achievements = new Achievements();
	[SerializeField]public Statistics statistics = new Statistics();
	[SerializeField]public Leaderboards leaderboards = new Leaderboards();

	/// <summary>
	/// Publishing instance this early makes it available before any Start method runs.
	/// </summary>
	void Awake () {
		instance = this;
	}
	/// <summary>
	/// Restores saved settings and picks the first carousel window, then shows the menu.
	/// </summary>
	void Start () {
		audioSource = GetComponent<AudioSource> ();
		audioListener = GetComponent<AudioListener> ();
		ui.version.text = GameSettings_2m.GetGameVersion ();
		// autoSignIn stays false unless the key exists and holds true; the checkbox fill is set to
		// match.
		if(ES2.Exists("autoSignIn") &&ES2.Load<bool>("autoSignIn")){
			ui.autoSignIn.fillCenter = true;
			autoSignIn = true;
		}
		// Grass quality is applied only when a choice was saved; otherwise both grass objects keep
		// their scene state. When applied, the two objects are kept opposite and the fieldQuality
		// checkbox shows the volumetric state.
		if(ES2.Exists("volumeGrass")){
			volumeGrass.SetActive(ES2.Load<bool>("volumeGrass"));
			normalGrass.SetActive(!volumeGrass.activeSelf);
			ui.fieldQuality.fillCenter = volumeGrass.activeSelf;	
		}
		// A first-time player starts on window 0 and a returning one on window 1. ToggleMenu(true)
		// below reads this index through StartWindows, so it has to be set first. Only the
		// existence of the key is checked, not its stored value.
		if(!ES2.Exists("watchedTutorial")){
			ui.currentWindowIndex = 0;
		}
		else{
			ui.currentWindowIndex = 1;
		}

		// Builds the colour grid, including textColors, before ToggleMenu(true) asks TeamConfig_2m
		// to create the team preview.
		PopulateColors ();
		ToggleMenu (true);
	}
	/// <summary>
	/// Requires UtilityManager_2m.instance to exist before this object is enabled. The handler is
	/// removed again in OnDisable so a disabled menu receives no sign-in callbacks.
	/// </summary>
	void OnEnable(){
		UtilityManager_2m.instance.SignedInEvent += SignedOn;
	}
	void OnDisable(){
		UtilityManager_2m.instance.SignedInEvent -= SignedOn;
	}
	/// <summary>
	/// Switches between menu and match. The menu camera, canvas and audio listener follow turnOn,
	/// and onMenu tells running announcement coroutines whether to continue.
	/// </summary>
	public void ToggleMenu(bool turnOn){
		onMenu = turnOn;
		menuCam.enabled = turnOn;
		ui.canvas.enabled = turnOn;
		audioListener.enabled = turnOn;
		if(turnOn){
			// Releases assets left unreferenced by the match before the menu starts its own work.
			Resources.UnloadUnusedAssets ();
			// Auto sign-in runs only when enabled and not yet authenticated. SignIn also refuses
			// while the connect label shows a status message.
			if(autoSignIn && !NPBinding.GameServices.LocalUser.IsAuthenticated){
				SignIn ();
			}
			// The no-ads check and the banner request repeat on every return to the menu.
			adManager.CheckForNoAds ();
			adManager.RequestMenuBannerAd ();
			// Replays the carousel intro on the current window, then fetches announcements,
			// refreshes the step and stat-point counters and rebuilds the team preview.
			StartWindows ();
			UtilityManager_2m.instance.RetrieveAnnouncements ();
			UpdateStepsAndPoints ();
			TeamConfig_2m.instance.CreatePreview ();
		}
		else{
			// Closes only the topmost pop-up, and only if no transition or waiting notification
			// blocks CloseWindow.
			CloseWindow ();
		}
	}
#region UI
	//*****************
	//----------UI
	//*****************
	public void StartWindows(){
		StartCoroutine(StartingWindows(ui.windows[ui.currentWindowIndex]));
	}
	/// <summary>
	/// Swings the window in from -30 degrees around Y to 0 over 0.5 s. The arrows start hidden at x
	/// +50 (right) and -50 (left) and slide in to -40 and +40 over 0.25 s only when the tutorial
	/// has been watched, so a first-time player sees no arrows. inTransition stays true for the
	/// whole 0.75 s.
	/// </summary>
	IEnumerator StartingWindows(UI.Windows newWindow){
		ui.inTransition = true;
		newWindow.main.SetActive (true);
		newWindow.rotator.transform.localEulerAngles = new Vector3 (0, -30, 0);
		LeanTween.rotateLocal (newWindow.rotator, Vector3.zero, 0.5f);	
		ui.rightArrow.gameObject.SetActive (true);
		ui.leftArrow.gameObject.SetActive (true);
		ui.rightArrow.anchoredPosition = new Vector3 (50, 0, 0);
		ui.leftArrow.anchoredPosition = new Vector3 (-50, 0, 0);
		yield return Yielders.Get (0.5f);
		if (ES2.Exists ("watchedTutorial")) {
			LeanTween.moveX (ui.rightArrow, -40, 0.25f);
			LeanTween.moveX (ui.leftArrow, 40, 0.25f);
		}
		yield return Yielders.Get (0.25f);
		ui.inTransition = false;
	}
	/// <summary>
	/// Advances the carousel and wraps from the last window to the first; with three windows, index
	/// 2 goes to 0. The coroutine already holds both windows before the index changes, so updating
	/// the index right after starting it does not affect the running animation.
	/// </summary>
	public void MoveForward(){
		if (ui.inTransition)
			return;
		if (ui.currentWindowIndex + 1 >= ui.windows.Length) {
			StartCoroutine (ChangingWindows (ui.windows [ui.currentWindowIndex], ui.windows [0], true));
			ui.currentWindowIndex = 0;
		} 
		else {
			StartCoroutine (ChangingWindows (ui.windows [ui.currentWindowIndex], ui.windows [ui.currentWindowIndex + 1], true));
			ui.currentWindowIndex++;
		}
	}
	/// <summary>
	/// Mirror of MoveForward: index 0 wraps to the last window, for example to 2 with three
	/// windows, and the animation swings the other way.
	/// </summary>
	public void MoveBackward(){
		if (ui.inTransition)
			return;
		if (ui.currentWindowIndex == 0) {
			StartCoroutine (ChangingWindows (ui.windows [ui.currentWindowIndex], ui.windows [ui.windows.Length - 1], false));
			ui.currentWindowIndex = ui.windows.Length - 1;
		} 
		else {
			StartCoroutine (ChangingWindows (ui.windows [ui.currentWindowIndex], ui.windows [ui.currentWindowIndex - 1], false));
			ui.currentWindowIndex--;
		}	
	}
	/// <summary>
	/// Slides the arrows back to +50 and -50, the same hidden positions StartingWindows begins
	/// from.
	/// </summary>
	public void HideArrows(){
		LeanTween.moveX (ui.rightArrow, 50, 0.25f);
		LeanTween.moveX (ui.leftArrow, -50, 0.25f);
	}
	/// <summary>
	/// Arrows come back only when no pop-up is left on the openWindow stack.
	/// </summary>
	public void UnHideArrows(){
		if (ui.openWindow.Count > 0)
			return;
		LeanTween.moveX (ui.rightArrow, -40, 0.25f);
		LeanTween.moveX (ui.leftArrow, 40, 0.25f);
	}
	/// <summary>
	/// Rotates the old window out to +30 degrees going forward or -30 going back, while the new one
	/// swings in from the opposite side. The arrow for the direction taken pulses to half size and
	/// back over 0.5 s, and the old window is deactivated only after that. A null old window is
	/// allowed; then only the new one is animated.
	/// </summary>
	IEnumerator ChangingWindows(UI.Windows oldWindow, UI.Windows newWindow, bool forward){
		ui.inTransition = true;
		if (oldWindow != null) {
			LeanTween.rotateLocal (oldWindow.rotator, forward ? new Vector3 (0, 30, 0) : new Vector3 (0, -30, 0), 0.5f);	
		}
		newWindow.main.SetActive (true);
		newWindow.rotator.transform.localEulerAngles = forward ? new Vector3 (0, -30, 0) : new Vector3 (0, 30, 0);
		LeanTween.rotateLocal (newWindow.rotator, Vector3.zero, 0.5f);
		LeanTween.scale (forward ? ui.rightArrow : ui.leftArrow, new Vector3(0.5f, 0.5f, 0.5f), 0.25f);
		yield return Yielders.Get (0.25f);
		LeanTween.scale (forward ? ui.rightArrow : ui.leftArrow, Vector3.one, 0.25f);
		yield return Yielders.Get (0.25f);
		if(oldWindow != null)
			oldWindow.main.SetActive (false);
		ui.inTransition = false;
	}
	/// <summary>
	/// Ignored during any transition; the overload with force can open regardless.
	/// </summary>
	public void OpenWindow(GameObject window){
		if (ui.inTransition)
			return;
		StartCoroutine (OpeningWindow (window));
	}
	/// <summary>
	/// With force true it opens even while another animation runs; ShowNotification relies on this
	/// so that error messages are not dropped.
	/// </summary>
	public void OpenWindow(GameObject window, bool force){
		if (ui.inTransition && !force)
			return;
		StartCoroutine (OpeningWindow (window));
	}
	/// <summary>
	/// Pushes the window onto the openWindow stack, shows the back panel and hides the arrows. It
	/// then grows the window horizontally from scale (0, 1, 1) to full width in 0.25 s. Pop-ups
	/// pile up, and each close removes only the last one pushed.
	/// </summary>
	IEnumerator OpeningWindow(GameObject window){
		ui.inTransition = true;
		ui.backPanel.SetActive (true);
		ui.openWindow.Add (window);
		HideArrows ();
		window.SetActive(true);
		window.transform.localScale = Vector3.up + Vector3.forward;
		LeanTween.scaleX (window, 1, 0.25f);
		yield return Yielders.Get (0.25f);
		ui.inTransition = false;
	}
	/// <summary>
	/// Does nothing when no window is open, a transition is running, or a waiting notification is
	/// shown.
	/// </summary>
	public void CloseWindow(){
		if (ui.inTransition || ui.openWindow.Count == 0 || isWaiting)
			return;
		StartCoroutine (ClosingWindow ());
	}
	/// <summary>
	/// Collapses the topmost window to zero width over 0.25 s, then deactivates it and pops it from
	/// the stack. The back panel goes away only when the stack is empty, and the arrows return only
	/// if, in addition, no sub-window is open.
	/// </summary>
	IEnumerator ClosingWindow(){
		ui.inTransition = true;
		LeanTween.scaleX (ui.openWindow[ui.openWindow.Count - 1], 0, 0.25f);
		yield return Yielders.Get (0.25f);
		ui.openWindow[ui.openWindow.Count - 1].SetActive(false);
		ui.openWindow.RemoveAt(ui.openWindow.Count - 1);
		if (ui.openWindow.Count == 0) {
			ui.backPanel.SetActive (false);
			if (ui.openSubWindows == 0)
				UnHideArrows ();
		}
		ui.inTransition = false;
	}
	/// <summary>
	/// Sets the text and opens the notification pop-up. wait makes it modal by blocking CloseWindow
	/// through isWaiting; force opens it even in the middle of a transition.
	/// </summary>
	public void ShowNotification(string text, bool wait, bool force){
		isWaiting = wait;
		notification.text = text;
		OpenWindow (notificationWindow, force);
	}
	/// <summary>
	/// Blocked while a pop-up is open or a transition runs. Each call that gets through raises
	/// openSubWindows, which keeps ClosingWindow from bringing the arrows back.
	/// </summary>
	public void OpenSubWindow(RectTransform window){
		if (ui.inTransition || ui.openWindow.Count > 0)
			return;
		StartCoroutine (OpeningSubWindow (window));
	}
	/// <summary>
	/// Scales the sub-window to full size and moves its x to 0 over 0.25 s.
	/// </summary>
	IEnumerator OpeningSubWindow(RectTransform window){
		ui.openSubWindows++;
		ui.inTransition = true;
		LeanTween.scale(window, Vector3.one, 0.25f);
		LeanTween.moveX (window, 0f, 0.25f);
		yield return Yielders.Get (0.25f);
		ui.inTransition = false;
	}
	/// <summary>
	/// The slide-off offset depends on the window GameObject's name: TeamWindow goes to -510 and
	/// DefenseWindow to +510. Any other name gets 0, so that window only shrinks in place.
	/// </summary>
	public void CloseSubWindow(RectTransform window){
		if (ui.inTransition || ui.openWindow.Count > 0)
			return;
		string name = window.gameObject.name;
		float pos = 0f;
		switch (name) {
		case "TeamWindow":
			pos = -510;
			break;
		case "DefenseWindow":
			pos = 510;
			break;
		}
		StartCoroutine (ClosingSubWindow (window, pos));
	}
	/// <summary>
	/// Shrinks the window to 0.3 and tweens both its offsets from 0 to xPos, so it slides off
	/// at its own width.
	/// </summary>
	IEnumerator ClosingSubWindow(RectTransform window, float xPos){
		// Pairs with the increment in OpeningSubWindow; if the two fall out of step, ClosingWindow
		// never unhides the arrows.
		ui.openSubWindows--;
		ui.inTransition = true;
		LeanTween.scale(window, new Vector3(0.3f, 0.3f, 1f), 0.25f);
		LeanTween.value(window.gameObject, (float x) => {
			window.offsetMin = new Vector2(x, 0f);
			window.offsetMax = new Vector2(x, 0f);
		}, 0f, xPos, 0.25f);
		yield return Yielders.Get (0.25f);
		ui.inTransition = false;
	}
#endregion
#region Start Match
	//*****************
	//--------START MATCH
	//*****************
	public void StartGame(int difficulty){
		GameSettings_2m.ChangeDifficulty (difficulty);
		StartCoroutine (StartingGame ());
	}
	/// <summary>
	/// Prepares the CPU defense and the offense, assigns jerseys, then waits one frame at a time
	/// until GameSettings_2m.hasLoadedJerseys turns true. After that it hides the menu banner,
	/// initializes the game manager and leaves the menu. If the flag never turns true, the menu
	/// stays up.
	/// </summary>
	IEnumerator StartingGame(){
		// Reset before AssignJerseys so that a true left over from an earlier match cannot end the
		// wait early.
		GameSettings_2m.hasLoadedJerseys = false;
		TeamManager_2m.instance.PrepareCpuDefense ();
		TeamManager_2m.instance.PrepareOffense ();
		uniformManager.AssignJerseys ();
		while (!GameSettings_2m.hasLoadedJerseys)
			yield return null;
		adManager.ShowMenuBannerAd (false, true);
		gameManager.Initialize ();
		ToggleMenu (false);
	}
#endregion
#region Account
	//*****************
	//--------ACCOUNT
	//*****************
	public void SignIn(){
		if(!ui.connect.gameObject.activeSelf || ui.connect.text != "Connect Account")
			return;
		if (!NPBinding.GameServices.LocalUser.IsAuthenticated) {
			// Without game services, only the red unavailable message is shown, for 4 s.
			if (!NPBinding.GameServices.IsAvailable ()) {
				StartCoroutine (SigningIn (false));
				return;
			}
			// attemptingConnect is raised before SigningIn starts, because the coroutine's wait
			// loops end when this flag drops.
			UtilityManager_2m.instance.attemptingConnect = true;
			StartCoroutine (SigningIn (true));
			// On success, UtilityManager_2m.SignOn continues the sign-on. On failure the flag is
			// cleared, which makes SigningIn show Connection Failed, and the error text is shown
			// in a forced notification.
			NPBinding.GameServices.LocalUser.Authenticate ((bool _success, string _error) => {
				if (_success) {
					UtilityManager_2m.instance.SignOn ();
				}
				else{
					Debug.Log("Sign in failed.");
					UtilityManager_2m.instance.attemptingConnect = false;
					ShowNotification(_error, false, true);
				}
			});
		}
	}
	/// <summary>
	/// Shows connection status on the connect label. It waits first for authentication, then for
	/// UtilityManager_2m.SignedIn, and gives up in either phase once attemptingConnect is cleared.
	/// Each failure path shows a red message for 4 s and then restores Connect Account so that
	/// SignIn can run again. On success the label is left as it is; UpdateAccount, run from
	/// SignedOn, resets and hides it.
	/// </summary>
	IEnumerator SigningIn(bool available){
		if (!available) {
			ui.connect.text = "<color=red>Unable to connect to Game Services</color>";
			yield return Yielders.Get (4);
			ui.connect.text = "Connect Account";
			yield break;
		}
		ui.connect.text = "<color=orange>Connecting...</color>";
		while (!NPBinding.GameServices.LocalUser.IsAuthenticated && UtilityManager_2m.instance.attemptingConnect)
			yield return null;
		if (!UtilityManager_2m.instance.attemptingConnect) {
			ui.connect.text = "<color=red>Connection Failed</color>";
			yield return Yielders.Get (4);
			ui.connect.text = "Connect Account";
			yield break;
		}
		while (UtilityManager_2m.instance.attemptingConnect && !UtilityManager_2m.instance.SignedIn)
			yield return null;
		if (!UtilityManager_2m.instance.SignedIn) {
			ui.connect.text = "<color=red>Connection Failed</color>";
			yield return Yielders.Get (4);
			ui.connect.text = "Connect Account";
		}
	}
	//*************
	//UPDATE ACCOUNT
	//*************
	public void UpdateAccount(){
		ui.connect.text = "Connect Account";
		ui.connect.gameObject.SetActive (false);
		ui.connected.gameObject.SetActive (true);
		ui.username.gameObject.SetActive (true);
		ui.username.text = NPBinding.GameServices.LocalUser.Alias;
		GameSettings_2m.ChangeUsername (NPBinding.GameServices.LocalUser.Alias);
	}
	/// <summary>
	/// Shows progress toward the next stat point as a ten-arrow bar, plus the count of unspent stat
	/// points.
	/// </summary>
	public void UpdateStepsAndPoints(){
		int steps = AccountManager_2m.instance.info.Steps;
		int statpoints = AccountManager_2m.instance.info.StatPoints;
		// With no steps, every arrow is uncoloured and ten steps are needed.
		if (steps == 0) {
			ui.steps.text = "> > > > > > > > > >";
			ui.stepProgress.text = $"10 STEPS NEEDED FOR NEXT STAT POINT";
		}
		else {
			// The green colour tag opens before the first arrow and closes after arrow number
			// steps, so the first steps arrows are green. For steps = 3 the closing tag follows
			// the third arrow and the line below reads 7 STEPS NEEDED; for steps = 9 it reads 1
			// STEP.
			ui.steps.text = $"<color=green>>{(steps == 1 ? "</color>" : string.Empty)} >{(steps == 2 ? "</color>" : string.Empty)} >{(steps == 3 ? "</color>" : string.Empty)} >{(steps == 4 ? "</color>" : string.Empty)} >{(steps == 5 ? "</color>" : string.Empty)} >{(steps == 6 ? "</color>" : string.Empty)} >{(steps == 7 ? "</color>" : string.Empty)} >{(steps == 8 ? "</color>" : string.Empty)} >{(steps == 9 ? "</color>" : string.Empty)} >{(steps == 10 ? "</color>" : string.Empty)}";
			ui.stepProgress.text = $"{10 - steps} STEP{ ((10 - steps) > 1 ? "S" : string.Empty)} NEEDED FOR NEXT STAT POINT";
		}
		ui.statPoints.text = statpoints.ToString();
		// Plural unless exactly one point: both 0 and 2 give STAT POINTS.
		ui.availableStatPoints.text = $"STAT POINT{(statpoints == 1 ? string.Empty : "S")}\n AVAILABLE";
	}
	//***********
	//--------CUSTOMIZE
	//***********
	public void EditPlayerOffense(int index){ 
		customize.player = TeamManager_2m.instance.oPlayer [index];
		EditPlayer (true, index);
	}
	public void EditPlayerDefense(int index){
		customize.player = TeamManager_2m.instance.dPlayer [index];
		EditPlayer (false, index);
	}
	/// <summary>
	/// Fills the editor from customize.player, which has to be set beforehand. The number dropdown
	/// is rebuilt for the position, and its value is set to the option whose text equals the
	/// player's number. If no option matches, the dropdown keeps its previous value.
	/// </summary>
	public void EditPlayer(bool offense, int index){
		customize.name.text = customize.player.Name;
		customize.number.options = GetNumbers (offense, index);
		for (int i = 0; i < customize.number.options.Count; i++) {
			if (customize.number.options [i].text == customize.player.Number.ToString ())
				customize.number.value = i;
		}
		// Skin dropdown index 1 stands for White and 0 for not White, the same mapping
		// ChangePlayerSkin reads back.
		customize.skin.value = customize.player.White ? 1 : 0;
		// Each stat is coloured by a linear blend from red at 0 to green at 100; Speed 50 gives
		// the halfway mix (0.5, 0.5, 0). The stat's add button shows only if the stat is below 100
		// and the account has stat points left.
		customize.speed.text = $"<color=#{UtilityManager_2m.instance.ColorToHex(Color.Lerp(Color.red, Color.green, (float)customize.player.Speed / 100))}>{customize.player.Speed}</color>";
		customize.addSpeed.SetActive (customize.player.Speed < 100 && AccountManager_2m.instance.info.StatPoints > 0);
		customize.acceleration.text = $"<color=#{UtilityManager_2m.instance.ColorToHex(Color.Lerp(Color.red, Color.green, (float)customize.player.Acceleration / 100))}>{customize.player.Acceleration}</color>";
		customize.addAcceleration.SetActive (customize.player.Acceleration < 100 && AccountManager_2m.instance.info.StatPoints > 0);
		customize.strength.text = $"<color=#{UtilityManager_2m.instance.ColorToHex(Color.Lerp(Color.red, Color.green, (float)customize.player.Strength / 100))}>{customize.player.Strength}</color>";
		customize.addStrength.SetActive (customize.player.Strength < 100 && AccountManager_2m.instance.info.StatPoints > 0);
		customize.catching.text = $"<color=#{UtilityManager_2m.instance.ColorToHex(Color.Lerp(Color.red, Color.green, (float)customize.player.Catching / 100))}>{customize.player.Catching}</color>";
		customize.addCatching.SetActive (customize.player.Catching < 100 && AccountManager_2m.instance.info.StatPoints > 0);
		customize.throwPower.text = $"<color=#{UtilityManager_2m.instance.ColorToHex(Color.Lerp(Color.red, Color.green, (float)customize.player.ThrowPower / 100))}>{customize.player.ThrowPower}</color>";
		customize.addThrowPower.SetActive (customize.player.ThrowPower < 100 && AccountManager_2m.instance.info.StatPoints > 0);
	}
	/// <summary>
	/// A name containing a listed bad word, or shorter than two characters, is refused and the
	/// field is reset to the stored name. Otherwise the name is stored and passed on through
	/// UpdatePlayer.
	/// </summary>
	public void ChangePlayerName(InputField input){
		if (BadWordManager.Contains (input.text)) {
			Debug.Log ("Stay classy, San Diego.");
			input.text = customize.player.Name;
			return;
		}
		if (input.text.Length < 2) {
			input.text = customize.player.Name;
			return;
		}
		customize.player.Name = input.text;
		UtilityManager_2m.instance.UpdatePlayer (customize.player);
	}
	/// <summary>
	/// Parses the chosen option's text; GetNumbers only produces numeric options, so the parse
	/// succeeds for dropdowns it filled.
	/// </summary>
	public void ChangePlayerNumber(Dropdown input){
		customize.player.Number = int.Parse(input.options[input.value].text);
		UtilityManager_2m.instance.UpdatePlayer (customize.player);
	}		
	/// <summary>
	/// Dropdown value 1 sets White true and any other value sets it false, matching EditPlayer.
	/// </summary>
	public void ChangePlayerSkin(Dropdown input){
		customize.player.White = input.value == 1 ? true : false;
		UtilityManager_2m.instance.UpdatePlayer (customize.player);
	}
	/// <summary>
	/// Raises the named stat by one on the edited player, calls SpendStatPoint, then refreshes the
	/// editor using the player's own Offense and PosID. Nothing happens when no stat points are
	/// left.
	/// </summary>
	public void AddStatToPlayer(string stat){
		if (AccountManager_2m.instance.info.StatPoints > 0) {
			switch (stat) {
			case "Speed":
				customize.player.Speed++;
				break;
			case "Acceleration":
				customize.player.Acceleration++;
				break;
			case "Strength":
				customize.player.Strength++;
				break;
			case "Catching":
				customize.player.Catching++;
				break;
			case "ThrowPower":
				customize.player.ThrowPower++;
				break;
			}
			UtilityManager_2m.instance.SpendStatPoint (customize.player, stat);
			EditPlayer (customize.player.Offense, customize.player.PosID);
		}
	}
	/// <summary>
	/// Returns the allowed jersey numbers for a position as dropdown options in ascending order.
	/// Offense: index 0 gets 1-19, 1 to 3 get 10-19 and 80-89, 4 gets 20-39, 5 gets 40-49 and
	/// 80-89, any other index 60-79. Defense: 0 to 3 get 70-79 and 90-99, 4 and 5 get 40-59, any
	/// other index 20-39. Offense index 5, for example, yields 20 options from 40 to 89.
	/// </summary>
	public List<Dropdown.OptionData> GetNumbers(bool offense, int index){
		List<Dropdown.OptionData> newList = new List<Dropdown.OptionData> ();
		if (offense) {
			if (index == 0) {
				for (int i = 1; i < 20; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
			} 
			else if (index >= 1 && index <= 3) {
				for (int i = 10; i < 20; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
				for (int i = 80; i < 90; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
			}
			else if (index == 4) {
				for (int i = 20; i < 40; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
			}			
			else if (index == 5) {
				for (int i = 40; i < 50; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
				for (int i = 80; i < 90; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
			}			
			else {
				for (int i = 60; i < 80; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
			}			
		} 
		else {
			if (index >= 0 && index <= 3) {
				for (int i = 70; i < 80; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
				for (int i = 90; i < 100; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
			} 
			else if (index >= 4 && index <= 5) {
				for (int i = 40; i < 60; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
			} 
			else {
				for (int i = 20; i < 40; i++)
					newList.Add (new Dropdown.OptionData (i.ToString ()));
			}
		}
		return newList;
	}
	/// <summary>
	/// Rebuilds the colour grid from TeamConfig_2m.instance.colors. Old boxes are destroyed, the
	/// four grid lists and textColors are emptied, and one box is cloned from color_source per
	/// colour. Index i is shared across boxes, color, buy, selected, textColors and colors, and
	/// RefreshColors, ChangeItemColor and PurchaseColor depend on that alignment. It also fills the
	/// team name field and the show-name toggle from the preview team.
	/// </summary>
	public void PopulateColors(){
		team.name.text = TeamConfig_2m.instance.PreviewTeam.Name;
		team.showName.isOn = TeamConfig_2m.instance.PreviewTeam.ShowName;
		for (int i = 0; i < team.colorGrid.boxes.Count; i++)
			Destroy (team.colorGrid.boxes [i]);
		team.colorGrid.boxes = new List<GameObject> ();
		team.colorGrid.color = new List<RawImage> ();
		team.colorGrid.buy = new List<GameObject> ();
		team.colorGrid.selected = new List<GameObject> ();
		TeamConfig_2m.instance.textColors.Clear ();
		for (int i = 0; i < TeamConfig_2m.instance.colors.Length; i++) {
			// Clones go under the template's parent with zeroed local position and rotation and
			// unit scale, so the parent's layout places them.
			team.colorGrid.boxes.Add(Instantiate(team.color_source));
			team.colorGrid.boxes[i].transform.SetParent(team.color_source.transform.parent);
			team.colorGrid.boxes[i].SetActive(true);
			team.colorGrid.boxes[i].transform.localPosition = Vector3.zero;
			team.colorGrid.boxes[i].transform.localScale = Vector3.one;
			team.colorGrid.boxes[i].transform.localEulerAngles = Vector3.zero;
			team.colorGrid.color.Add (team.colorGrid.boxes [i].GetComponentInChildren<RawImage> ());
			// Each box needs children named Buy and Selected; Find returns null otherwise, and
			// reading gameObject from it would throw.
			team.colorGrid.buy.Add (team.colorGrid.boxes [i].transform.Find("Buy").gameObject);
			team.colorGrid.selected.Add (team.colorGrid.boxes [i].transform.Find("Selected").gameObject);
			// The box's RawImage texture is passed through a hue, saturation and lightness
			// adjustment taken from the colour entry, and the result written into newTexture
			// replaces it.
			Texture2D newTexture = new Texture2D (1, 1);
			Adjust_HueSaturateLightness adjustment = new Adjust_HueSaturateLightness (true);
			adjustment.hue = TeamConfig_2m.instance.colors [i].Hue;
			adjustment.saturation = TeamConfig_2m.instance.colors [i].Saturation;
			adjustment.lightness = TeamConfig_2m.instance.colors [i].Lightness;
			TextureAdjustments.RenderAll(team.colorGrid.color[i].mainTexture, ref newTexture, adjustment);
			team.colorGrid.color [i].texture = newTexture;
			Color textColor;
			// Text colour: entry 0 is white and entry 1 black, while every other entry uses the
			// adjusted texture's pixel at (0, 0). The hex string stored here is what RefreshColors
			// compares with the preview team's ColorName.
			if (i == 0 || i == 1) {
				textColor = i == 0 ? Color.white : Color.black;
			} else {
				textColor = newTexture.GetPixel (0, 0);
			}
			TeamConfig_2m.instance.textColors.Add (UtilityManager_2m.instance.ColorToHex (textColor));
		}
		// Applies the selection and purchase markers for the item currently being edited.
		RefreshColors ();
	}
	/// <summary>
	/// Redraws the markers for the item chosen by team.editingItem: 0 text colour, 1 jersey, 2 and
	/// 3 jersey stripes, 4 gloves, 5 helmet, 6 helmet stripe, 7 pants, 8 and 9 pants stripes. Every
	/// Selected marker is cleared, then the box whose index matches the preview team's value for
	/// that item is marked.
	/// </summary>
	public void RefreshColors(){
		for (int i = 0; i < team.colorGrid.boxes.Count; i++) {
			// Buy badges never show while the text colour is edited; for the other items they mark
			// colours not yet purchased.
			team.colorGrid.buy [i].SetActive (team.editingItem == 0 ? false : !TeamConfig_2m.instance.colors[i].IsPurchased);
			team.colorGrid.selected [i].SetActive (false);
			switch (team.editingItem) {
			case 0:
				// Text colour is matched case-insensitively by hex string against textColors, not
				// by index; a match hides the purchase button.
				if (TeamConfig_2m.instance.PreviewTeam.ColorName.ToUpper () == TeamConfig_2m.instance.textColors [i].ToUpper ()) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (false);
				}
				break;
			case 1:
				if (TeamConfig_2m.instance.PreviewTeam.ColorJersey == i) {
					team.colorGrid.selected [i].SetActive (true);
					// The purchase button follows the selected colour only; if no box matches, the
					// button keeps whatever state it had before.
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						// The price is formatted with group separators and up to two decimals, so
						// 1234.5 shows as 1,234.5; a price of 0 or less leaves only Purchase
						// Color.
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			case 2:
				if (TeamConfig_2m.instance.PreviewTeam.ColorJerseyStripe1 == i) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			case 3:
				if (TeamConfig_2m.instance.PreviewTeam.ColorJerseyStripe2 == i) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			case 4:
				if (TeamConfig_2m.instance.PreviewTeam.ColorGloves == i) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			case 5: 
				if (TeamConfig_2m.instance.PreviewTeam.ColorHelmet == i) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			case 6:
				if (TeamConfig_2m.instance.PreviewTeam.ColorHelmetStripe1 == i) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			case 7:
				if (TeamConfig_2m.instance.PreviewTeam.ColorPants == i) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			case 8:
				if (TeamConfig_2m.instance.PreviewTeam.ColorPantsStripe1 == i) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			case 9:
				if (TeamConfig_2m.instance.PreviewTeam.ColorPantsStripe2 == i) {
					team.colorGrid.selected [i].SetActive (true);
					team.purchaseBtn.SetActive (!TeamConfig_2m.instance.IsColorPurchased (i));
					if (team.purchaseBtn.activeSelf) {
						float price = TeamConfig_2m.instance.GetColorPrice (i);
						team.purchaseBtn.GetComponentInChildren<TextMeshProUGUI> ().text = $"Purchase Color {(price > 0 ? price.ToString ("#,##0.##") : string.Empty)}";
					}
				}
				break;
			}
		}
	}	
	/// <summary>
	/// Switches which uniform item the grid edits, using the numbering given at RefreshColors, and
	/// redraws the markers.
	/// </summary>
	public void EditingItem(int item){
		team.editingItem = item;
		RefreshColors ();
	}
	/// <summary>
	/// Finds the clicked box's index by reference and applies that colour to the current item
	/// through the matching TeamConfig_2m Preview method. A box that is not in the grid changes
	/// nothing. The loop stops at the first match.
	/// </summary>
	public void ChangeItemColor(GameObject box){
		for (int i = 0; i < team.colorGrid.boxes.Count; i++) {
			if (team.colorGrid.boxes [i] == box) {
				switch (team.editingItem) {
				case 0: TeamConfig_2m.instance.Preview_Text (i);
					break;
				case 1: TeamConfig_2m.instance.Preview_Jersey (i);
					break;
				case 2: TeamConfig_2m.instance.Preview_JerseyStripe1 (i);
					break;
				case 3: TeamConfig_2m.instance.Preview_JerseyStripe2 (i);
					break;
				case 4: TeamConfig_2m.instance.Preview_Gloves (i);
					break;
				case 5: TeamConfig_2m.instance.Preview_Helmet (i);
					break;
				case 6: TeamConfig_2m.instance.Preview_HelmetStripe1 (i);
					break;
				case 7: TeamConfig_2m.instance.Preview_Pants (i);
					break;
				case 8: TeamConfig_2m.instance.Preview_PantsStripe1 (i);
					break;
				case 9: TeamConfig_2m.instance.Preview_PantsStripe2 (i);
					break;
				}
				RefreshColors ();
				break;
			}
		}
	}
	/// <summary>
	/// Rejects bad words and empty names, restoring the current name. The preview is rebuilt only
	/// when the name changed beyond letter case.
	/// </summary>
	public void ChangeTeamName(InputField input){
		if (BadWordManager.Contains (input.text)) {
			Debug.Log ("Stay classy, San Diego.");
			input.text = TeamConfig_2m.instance.PreviewTeam.Name;
			return;
		}
		if (input.text.Length < 1) {
			input.text = TeamConfig_2m.instance.PreviewTeam.Name;
			return;
		}
		// Compared in upper case, so a case-only edit keeps the stored name in its old casing
		// while the field shows the new text.
		if (TeamConfig_2m.instance.PreviewTeam.Name.ToUpper () != input.text.ToUpper ()) {
			TeamConfig_2m.instance.PreviewTeam.Name = input.text;
			TeamConfig_2m.instance.CreatePreview ();
		}
	}
	/// <summary>
	/// Stores the toggle state and rebuilds the preview so the team name appears or disappears.
	/// </summary>
	public void ShowTeamName(Toggle toggle){
		TeamConfig_2m.instance.PreviewTeam.ShowName = toggle.isOn;
		TeamConfig_2m.instance.CreatePreview ();
	}		
	/// <summary>
	/// Requests the store product for each box that is marked selected, not yet purchased, and
	/// whose colour entry has an ID equal to its index. With one selected box, one request is sent.
	/// </summary>
	public void PurchaseColor(){
		for (int i = 0; i < team.colorGrid.boxes.Count; i++) {
			if ((team.colorGrid.selected [i].activeSelf && TeamConfig_2m.instance.colors [i].ID == i) && (!TeamConfig_2m.instance.colors [i].IsPurchased)) {
				UtilityManager_2m.instance.PurchaseProduct (TeamConfig_2m.instance.colors [i].ProductID);
			}
		}
	}
	//*******
	//----------STATISTICS
	//*******
	public void Stats_LoadTeam(){
		statistics.winEasy.text = $"Easy\n{StatsLifetime_2m.instance.teamStats.WinsEasy}";
		statistics.winMedium.text = $"Medium\n{StatsLifetime_2m.instance.teamStats.WinsMedium}";
		statistics.winHard.text = $"Hard\n{StatsLifetime_2m.instance.teamStats.WinsHard}";
		statistics.winExtreme.text = $"Extreme\n{StatsLifetime_2m.instance.teamStats.WinsExtreme}";
		statistics.h2hWin.text = $"Wins\n{StatsLifetime_2m.instance.teamStats.WinsHead2Head}";
		statistics.h2hLoss.text = $"Losses\n{StatsLifetime_2m.instance.teamStats.LossHead2Head}";
		statistics.h2hPercent.text = $"Win Percent\n{(StatsLifetime_2m.instance.teamStats.WinsHead2Head + StatsLifetime_2m.instance.teamStats.LossHead2Head > 0 ? (float)StatsLifetime_2m.instance.teamStats.WinsHead2Head / (float)(StatsLifetime_2m.instance.teamStats.WinsHead2Head + StatsLifetime_2m.instance.teamStats.LossHead2Head) : 0)}";
		statistics.ironStreak.text = $"Longest Streak\n{StatsLifetime_2m.instance.teamStats.WinsIronman}";
	}
	/// <summary>
	/// For player slots 0 to 10, adds an info row and a stat row in each of passing, rushing and
	/// receiving when that player has at least one pass attempt, carry or catch. Stats index i is
	/// paired with TeamManager_2m.instance.oPlayer[i]. Rows are appended rather than replaced, so
	/// Stats_Hide has to run before the next load or every row appears twice.
	/// </summary>
	public void Stats_LoadSingle(){
		for (int i = 0; i < 11; i++) {
			if (StatsLifetime_2m.instance.playerStatsSingle [i].PassAttempts > 0) {
				statistics.passingSingle.Add (new Statistics.Players ());
				// Template rows are cloned under the template's parent with zeroed position and
				// rotation and unit scale. Labels are read in child order, so the passing stat
				// template needs seven text children and the info template two.
				statistics.passingSingle [statistics.passingSingle.Count - 1].infoRow = Instantiate (statistics._passingSingle.infoRow);
				statistics.passingSingle [statistics.passingSingle.Count - 1].infoRow.SetActive (true);
				statistics.passingSingle [statistics.passingSingle.Count - 1].infoRow.transform.SetParent (statistics._passingSingle.infoRow.transform.parent);
				statistics.passingSingle [statistics.passingSingle.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
				statistics.passingSingle [statistics.passingSingle.Count - 1].infoRow.transform.localPosition = Vector3.zero;
				statistics.passingSingle [statistics.passingSingle.Count - 1].infoRow.transform.localScale = Vector3.one;
				statistics.passingSingle [statistics.passingSingle.Count - 1].statRow = Instantiate (statistics._passingSingle.statRow);
				statistics.passingSingle [statistics.passingSingle.Count - 1].statRow.SetActive (true);
				statistics.passingSingle [statistics.passingSingle.Count - 1].statRow.transform.SetParent (statistics._passingSingle.statRow.transform.parent);
				statistics.passingSingle [statistics.passingSingle.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
				statistics.passingSingle [statistics.passingSingle.Count - 1].statRow.transform.localPosition = Vector3.zero;
				statistics.passingSingle [statistics.passingSingle.Count - 1].statRow.transform.localScale = Vector3.one;
				statistics.passingSingle [statistics.passingSingle.Count - 1].info = statistics.passingSingle [statistics.passingSingle.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI> ();
				statistics.passingSingle [statistics.passingSingle.Count - 1].info [0].text = $"{TeamManager_2m.instance.oPlayer [i].Name}";
				statistics.passingSingle [statistics.passingSingle.Count - 1].info [1].text = $"{GetPositionText (true, TeamManager_2m.instance.oPlayer [i].PosID)} #{TeamManager_2m.instance.oPlayer [i].Number}";
				statistics.passingSingle [statistics.passingSingle.Count - 1].stat = statistics.passingSingle [statistics.passingSingle.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI> ();
				statistics.passingSingle [statistics.passingSingle.Count - 1].stat [0].text = $"Completions\n{StatsLifetime_2m.instance.playerStatsSingle[i].PassCompletions}";
				statistics.passingSingle [statistics.passingSingle.Count - 1].stat [1].text = $"Attempts\n{StatsLifetime_2m.instance.playerStatsSingle[i].PassAttempts}";
				statistics.passingSingle [statistics.passingSingle.Count - 1].stat [2].text = $"Yards\n{StatsLifetime_2m.instance.playerStatsSingle[i].PassYards}";
				statistics.passingSingle [statistics.passingSingle.Count - 1].stat [3].text = $"Touchdowns\n{StatsLifetime_2m.instance.playerStatsSingle[i].PassTouchdowns}";
				statistics.passingSingle [statistics.passingSingle.Count - 1].stat [4].text = $"Interceptions\n{StatsLifetime_2m.instance.playerStatsSingle[i].PassInterceptions}";
				statistics.passingSingle [statistics.passingSingle.Count - 1].stat [5].text = $"Long\n{StatsLifetime_2m.instance.playerStatsSingle[i].PassLong}";
				statistics.passingSingle [statistics.passingSingle.Count - 1].stat [6].text = $"Sacked\n{StatsLifetime_2m.instance.playerStatsSingle[i].TimesSacked}";
			}
			if (StatsLifetime_2m.instance.playerStatsSingle [i].RushingAttempts > 0) {
				statistics.rushingSingle.Add (new Statistics.Players ());
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].infoRow = Instantiate (statistics._rushingSingle.infoRow);
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].infoRow.SetActive (true);
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].infoRow.transform.SetParent (statistics._rushingSingle.infoRow.transform.parent);
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].infoRow.transform.localPosition = Vector3.zero;
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].infoRow.transform.localScale = Vector3.one;
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].statRow = Instantiate (statistics._rushingSingle.statRow);
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].statRow.SetActive (true);
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].statRow.transform.SetParent (statistics._rushingSingle.statRow.transform.parent);
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].statRow.transform.localPosition = Vector3.zero;
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].statRow.transform.localScale = Vector3.one;
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].info = statistics.rushingSingle [statistics.rushingSingle.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI> ();
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].info [0].text = $"{TeamManager_2m.instance.oPlayer [i].Name}";
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].info [1].text = $"{GetPositionText (true, TeamManager_2m.instance.oPlayer [i].PosID)} #{TeamManager_2m.instance.oPlayer [i].Number}";
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].stat = statistics.rushingSingle [statistics.rushingSingle.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI> ();
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].stat [0].text = $"Carries\n{StatsLifetime_2m.instance.playerStatsSingle[i].RushingAttempts}";
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].stat [1].text = $"Yards\n{StatsLifetime_2m.instance.playerStatsSingle[i].RushingYards}";
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].stat [2].text = $"Touchdowns\n{StatsLifetime_2m.instance.playerStatsSingle[i].RushingTouchdowns}";
				// Average yards per carry to one decimal; attempts are above zero inside this
				// block, so the division is defined. 45 yards on 10 carries shows 4.5.
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].stat [3].text = $"Average\n{((float)StatsLifetime_2m.instance.playerStatsSingle[i].RushingYards / (float)StatsLifetime_2m.instance.playerStatsSingle[i].RushingAttempts):0.0}";
				statistics.rushingSingle [statistics.rushingSingle.Count - 1].stat [4].text = $"Long\n{StatsLifetime_2m.instance.playerStatsSingle[i].RushingLong}";
			}
			if (StatsLifetime_2m.instance.playerStatsSingle [i].ReceivingCatches > 0) {
				statistics.receivingSingle.Add (new Statistics.Players ());
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].infoRow = Instantiate (statistics._receivingSingle.infoRow);
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].infoRow.SetActive (true);
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].infoRow.transform.SetParent (statistics._receivingSingle.infoRow.transform.parent);
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].infoRow.transform.localPosition = Vector3.zero;
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].infoRow.transform.localScale = Vector3.one;
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].statRow = Instantiate (statistics._receivingSingle.statRow);
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].statRow.SetActive (true);
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].statRow.transform.SetParent (statistics._receivingSingle.statRow.transform.parent);
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].statRow.transform.localPosition = Vector3.zero;
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].statRow.transform.localScale = Vector3.one;
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].info = statistics.receivingSingle [statistics.receivingSingle.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI> ();
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].info [0].text = $"{TeamManager_2m.instance.oPlayer [i].Name}";
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].info [1].text = $"{GetPositionText (true, TeamManager_2m.instance.oPlayer [i].PosID)} #{TeamManager_2m.instance.oPlayer [i].Number}";
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].stat = statistics.receivingSingle [statistics.receivingSingle.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI> ();
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].stat [0].text = $"Catches\n{StatsLifetime_2m.instance.playerStatsSingle[i].ReceivingCatches}";
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].stat [1].text = $"Yards\n{StatsLifetime_2m.instance.playerStatsSingle[i].ReceivingYards}";
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].stat [2].text = $"Touchdowns\n{StatsLifetime_2m.instance.playerStatsSingle[i].ReceivingTouchdowns}";
				// Yards per catch to one decimal, guarded by the catches check that opens this
				// block.
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].stat [3].text = $"Average\n{((float)StatsLifetime_2m.instance.playerStatsSingle[i].ReceivingYards / (float)StatsLifetime_2m.instance.playerStatsSingle[i].ReceivingCatches):0.0}";
				statistics.receivingSingle [statistics.receivingSingle.Count - 1].stat [4].text = $"Long\n{StatsLifetime_2m.instance.playerStatsSingle[i].ReceivingLong}";
			}
		}
	}
	/// <summary>
	/// Destroys the single-player rows of all three kinds and replaces the lists, so the next
	/// Stats_LoadSingle starts from empty.
	/// </summary>
	public void Stats_Hide(){
		for (int i = 0; i < statistics.passingSingle.Count; i++) {
			Destroy(statistics.passingSingle[i].infoRow);
			Destroy(statistics.passingSingle[i].statRow);
		}
		statistics.passingSingle = new List<Statistics.Players>();
		for (int i = 0; i < statistics.rushingSingle.Count; i++) {
			Destroy(statistics.rushingSingle[i].infoRow);
			Destroy(statistics.rushingSingle[i].statRow);
		}
		statistics.rushingSingle = new List<Statistics.Players>();
		for (int i = 0; i < statistics.receivingSingle.Count; i++) {
			Destroy(statistics.receivingSingle[i].infoRow);
			Destroy(statistics.receivingSingle[i].statRow);
		}
		statistics.receivingSingle = new List<Statistics.Players>();
	}
	//**********
	//-------LEADERBOARDS
	//**********
	public void LoadLeaderboardTeamSingle(Dropdown dropdown){
		leaderboards.LoadTeamSingle.SetActive (true);
		for (int i = 0; i < leaderboards.teamSingle.Count; i++) {
			Destroy(leaderboards.teamSingle[i].infoRow);
			Destroy(leaderboards.teamSingle[i].statRow);
		}
		switch (dropdown.value){
		case 0: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Team", "WinsEasy"); 
			break;
		case 1: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Team", "WinsMedium"); 
			break;
		case 2: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Team", "WinsHard"); 
			break;
		case 3: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Team", "WinsExtreme"); 
			break;			
		}
	}
	/// <summary>
	/// Parses a JSON array of team entries and builds one row pair per entry in array order, with
	/// rank i + 1. The first child of the info row whose name contains PlatformIcon gets icon 1 for
	/// Android entries and icon 0 otherwise. The info template needs at least two labels and the
	/// stat template four. The loading indicator is turned off once all rows exist.
	/// </summary>
	public void ShowLeaderboardTeamSingle(string json){
		Leaderboards_2m.Team[] leaderboard = Newtonsoft.Json.JsonConvert.DeserializeObject<Leaderboards_2m.Team[]> (json);
		leaderboards.teamSingle = new List<Leaderboards.Players> ();
		for(int i = 0; i < leaderboard.Length; i++){
			leaderboards.teamSingle.Add(new Leaderboards.Players());
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].infoRow = Instantiate(leaderboards._teamSingle.infoRow);
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].infoRow.SetActive(true);
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].infoRow.transform.SetParent(leaderboards._teamSingle.infoRow.transform.parent);
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].infoRow.transform.localPosition = Vector3.zero;
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].infoRow.transform.localScale = Vector3.one;
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].statRow = Instantiate(leaderboards._teamSingle.statRow);
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].statRow.SetActive(true);
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].statRow.transform.SetParent(leaderboards._teamSingle.statRow.transform.parent);
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].statRow.transform.localPosition = Vector3.zero;
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].statRow.transform.localScale = Vector3.one;
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].info = leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].info[0].text = $"{i + 1}";
			foreach(Transform child in leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].infoRow.transform){
				if(child.name.Contains("PlatformIcon")){
					child.GetComponent<Image>().sprite = leaderboards.icon[leaderboard[i].Android ? 1 : 0];
					break;
				}
			}
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].info[1].text = $"{leaderboard[i].Username}";
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].stat = leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].stat[0].text = $"Easy Wins\n{leaderboard[i].WinsEasy}";
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].stat[1].text = $"Medium Wins\n{leaderboard[i].WinsMedium}";
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].stat[2].text = $"Hard Wins\n{leaderboard[i].WinsHard}";
			leaderboards.teamSingle[leaderboards.teamSingle.Count - 1].stat[3].text = $"Extreme Wins\n{leaderboard[i].WinsExtreme}";
		}
		leaderboards.LoadTeamSingle.SetActive (false);
	}
	/// <summary>
	/// Same flow as the team board, with seven sort fields: 0 completions, 1 attempts, 2 yards, 3
	/// average, 4 touchdowns, 5 interceptions, 6 long.
	/// </summary>
	public void LoadLeaderboardPassingSingle(Dropdown dropdown){
		leaderboards.LoadingPassingSingle.SetActive (true);
		for (int i = 0; i < leaderboards.passingSingle.Count; i++) {
			Destroy(leaderboards.passingSingle[i].infoRow);
			Destroy(leaderboards.passingSingle[i].statRow);
		}
		switch (dropdown.value){
		case 0: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Passing", "PassCompletions"); 
			break;
		case 1: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Passing", "PassAttempts"); 
			break;
		case 2: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Passing", "PassYards"); 
			break;
		case 3: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Passing", "PassAverage"); 
			break;		
		case 4: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Passing", "PassTouchdowns"); 
			break;
		case 5: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Passing", "PassInterceptions"); 
			break;
		case 6: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Passing", "PassLong"); 
			break;			
		}
	}
	/// <summary>
	/// Builds rows like the team board, plus a third info label holding the player's name, position
	/// and number, such as "Name - QB #12" from GetPositionText. The average is shown to one
	/// decimal.
	/// </summary>
	public void ShowLeaderboardPassingSingle(string json){
		Leaderboards_2m.Passing[] leaderboard = Newtonsoft.Json.JsonConvert.DeserializeObject<Leaderboards_2m.Passing[]> (json);
		leaderboards.passingSingle = new List<Leaderboards.Players> ();
		for(int i = 0; i < leaderboard.Length; i++){
			leaderboards.passingSingle.Add(new Leaderboards.Players());
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].infoRow = Instantiate(leaderboards._passingSingle.infoRow);
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].infoRow.SetActive(true);
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].infoRow.transform.SetParent(leaderboards._passingSingle.infoRow.transform.parent);
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].infoRow.transform.localPosition = Vector3.zero;
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].infoRow.transform.localScale = Vector3.one;
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].statRow = Instantiate(leaderboards._passingSingle.statRow);
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].statRow.SetActive(true);
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].statRow.transform.SetParent(leaderboards._passingSingle.statRow.transform.parent);
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].statRow.transform.localPosition = Vector3.zero;
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].statRow.transform.localScale = Vector3.one;
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].info = leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].info[0].text = $"{i + 1}";
			foreach(Transform child in leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].infoRow.transform){
				if(child.name.Contains("PlatformIcon")){
					child.GetComponent<Image>().sprite = leaderboards.icon[leaderboard[i].Android ? 1 : 0];
					break;
				}
			}
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].info[1].text = $"{leaderboard[i].Username}";
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].info[2].text = $"{leaderboard[i].Name} - {GetPositionText(leaderboard[i].Offense, leaderboard[i].PosID)} #{leaderboard[i].Number}";
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].stat = leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].stat[0].text = $"Completions\n{leaderboard[i].PassCompletions}";
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].stat[1].text = $"Attempts\n{leaderboard[i].PassAttempts}";
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].stat[2].text = $"Yards\n{leaderboard[i].PassYards}";
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].stat[3].text = $"Average\n{leaderboard[i].PassAverage:0.0}";
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].stat[4].text = $"Touchdowns\n{leaderboard[i].PassTouchdowns}";
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].stat[5].text = $"Interceptions\n{leaderboard[i].PassInterceptions}";
			leaderboards.passingSingle[leaderboards.passingSingle.Count - 1].stat[6].text = $"Long\n{leaderboard[i].PassLong}";
		}
		leaderboards.LoadingPassingSingle.SetActive (false);
	}
	/// <summary>
	/// Five sort fields: 0 attempts, 1 yards, 2 average, 3 touchdowns, 4 long; other values request
	/// nothing.
	/// </summary>
	public void LoadLeaderboardRushingSingle(Dropdown dropdown){
		leaderboards.LoadingRushingSingle.SetActive (true);
		for (int i = 0; i < leaderboards.rushingSingle.Count; i++) {
			Destroy(leaderboards.rushingSingle[i].infoRow);
			Destroy(leaderboards.rushingSingle[i].statRow);
		}
		switch (dropdown.value){
		case 0: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Rushing", "RushingAttempts"); 
			break;
		case 1: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Rushing", "RushingYards"); 
			break;
		case 2: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Rushing", "RushingAverage"); 
			break;
		case 3: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Rushing", "RushingTouchdowns"); 
			break;
		case 4: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Rushing", "RushingLong"); 
			break;
		}
	}
	/// <summary>
	/// Same row layout as the passing board, with five rushing stats in the stat row.
	/// </summary>
	public void ShowLeaderboardRushingSingle(string json){
		Leaderboards_2m.Rushing[] leaderboard = Newtonsoft.Json.JsonConvert.DeserializeObject<Leaderboards_2m.Rushing[]> (json);
		leaderboards.rushingSingle = new List<Leaderboards.Players> ();
		for(int i = 0; i < leaderboard.Length; i++){
			leaderboards.rushingSingle.Add(new Leaderboards.Players());
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].infoRow = Instantiate(leaderboards._rushingSingle.infoRow);
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].infoRow.SetActive(true);
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].infoRow.transform.SetParent(leaderboards._rushingSingle.infoRow.transform.parent);
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].infoRow.transform.localPosition = Vector3.zero;
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].infoRow.transform.localScale = Vector3.one;
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].statRow = Instantiate(leaderboards._rushingSingle.statRow);
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].statRow.SetActive(true);
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].statRow.transform.SetParent(leaderboards._rushingSingle.statRow.transform.parent);
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].statRow.transform.localPosition = Vector3.zero;
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].statRow.transform.localScale = Vector3.one;
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].info = leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].info[0].text = $"{i + 1}";
			foreach(Transform child in leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].infoRow.transform){
				if(child.name.Contains("PlatformIcon")){
					child.GetComponent<Image>().sprite = leaderboards.icon[leaderboard[i].Android ? 1 : 0];
					break;
				}
			}
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].info[1].text = $"{leaderboard[i].Username}";
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].info[2].text = $"{leaderboard[i].Name} - {GetPositionText(leaderboard[i].Offense, leaderboard[i].PosID)} #{leaderboard[i].Number}";
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].stat = leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].stat[0].text = $"Attempts\n{leaderboard[i].RushingAttempts}";
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].stat[1].text = $"Yards\n{leaderboard[i].RushingYards}";
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].stat[2].text = $"Average\n{leaderboard[i].RushingAverage:0.0}";
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].stat[3].text = $"Touchdowns\n{leaderboard[i].RushingTouchdowns}";
			leaderboards.rushingSingle[leaderboards.rushingSingle.Count - 1].stat[4].text = $"Long\n{leaderboard[i].RushingLong}";
		}
		leaderboards.LoadingRushingSingle.SetActive (false);
	}
	/// <summary>
	/// Five sort fields: 0 catches, 1 yards, 2 average, 3 touchdowns, 4 long; other values request
	/// nothing.
	/// </summary>
	public void LoadLeaderboardReceivingSingle(Dropdown dropdown){
		leaderboards.LoadingReceivingSingle.SetActive (true);
		for (int i = 0; i < leaderboards.receivingSingle.Count; i++) {
			Destroy(leaderboards.receivingSingle[i].infoRow);
			Destroy(leaderboards.receivingSingle[i].statRow);
		}
		switch (dropdown.value){
		case 0: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Receiving", "ReceivingCatches"); 
			break;
		case 1: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Receiving", "ReceivingYards"); 
			break;
		case 2: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Receiving", "ReceivingAverage"); 
			break;
		case 3: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Receiving", "ReceivingTouchdowns"); 
			break;
		case 4: UtilityManager_2m.instance.RetrieveLeaderboard(true, "Receiving", "ReceivingLong"); 
			break;
		}
	}
	/// <summary>
	/// Same row layout as the passing board, with five receiving stats in the stat row.
	/// </summary>
	public void ShowLeaderboardReceivingSingle(string json){
		Leaderboards_2m.Receiving[] leaderboard = Newtonsoft.Json.JsonConvert.DeserializeObject<Leaderboards_2m.Receiving[]> (json);
		leaderboards.receivingSingle = new List<Leaderboards.Players> ();
		for(int i = 0; i < leaderboard.Length; i++){
			leaderboards.receivingSingle.Add(new Leaderboards.Players());
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].infoRow = Instantiate(leaderboards._receivingSingle.infoRow);
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].infoRow.SetActive(true);
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].infoRow.transform.SetParent(leaderboards._receivingSingle.infoRow.transform.parent);
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].infoRow.transform.localPosition = Vector3.zero;
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].infoRow.transform.localScale = Vector3.one;
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].statRow = Instantiate(leaderboards._receivingSingle.statRow);
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].statRow.SetActive(true);
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].statRow.transform.SetParent(leaderboards._receivingSingle.statRow.transform.parent);
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].statRow.transform.localPosition = Vector3.zero;
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].statRow.transform.localScale = Vector3.one;
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].info = leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].info[0].text = $"{i + 1}";
			foreach(Transform child in leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].infoRow.transform){
				if(child.name.Contains("PlatformIcon")){
					child.GetComponent<Image>().sprite = leaderboards.icon[leaderboard[i].Android ? 1 : 0];
					break;
				}
			}
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].info[1].text = $"{leaderboard[i].Username}";
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].info[2].text = $"{leaderboard[i].Name} - {GetPositionText(leaderboard[i].Offense, leaderboard[i].PosID)} #{leaderboard[i].Number}";
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].stat = leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].stat[0].text = $"Catches\n{leaderboard[i].ReceivingCatches}";
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].stat[1].text = $"Yards\n{leaderboard[i].ReceivingYards}";
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].stat[2].text = $"Average\n{leaderboard[i].ReceivingAverage:0.0}";
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].stat[3].text = $"Touchdowns\n{leaderboard[i].ReceivingTouchdowns}";
			leaderboards.receivingSingle[leaderboards.receivingSingle.Count - 1].stat[4].text = $"Long\n{leaderboard[i].ReceivingLong}";
		}
		leaderboards.LoadingReceivingSingle.SetActive (false);
	}
#endregion
	/// <summary>
	/// Handler for SignedInEvent. On sign-in it updates the account panel, and in both cases it
	/// shows the leaderboard content only when signed in and the connect prompt otherwise.
	/// </summary>
	void SignedOn(bool signedIn){
		if (signedIn)
			UpdateAccount ();
		leaderboards.Connect.SetActive (!signedIn);
		leaderboards.Main.SetActive (signedIn);
	}
	/// <summary>
	/// Start and StartingWindows check only whether this key exists, so saving it marks the
	/// tutorial as seen from the next menu visit on.
	/// </summary>
	public void WatchedTutorial(){
		ES2.Save (true, "watchedTutorial");
	}
	/// <summary>
	/// Shape of one entry in the JSON passed to StartAnnouncemments; only Message is shown in the
	/// ticker.
	/// </summary>
	public class Announcements {
		public int uID;
		public string Message;
	}
#region Settings
	//***********
	//------------SETTINGS
	//***********
	public void ExitGame(){
		foreach (ProcessThread thread in Process.GetCurrentProcess().Threads) {
			thread.Dispose();
		}
		Process.GetCurrentProcess ().Kill();
	}
	/// <summary>
	/// The checkbox image's fillCenter is the source of truth: it is flipped, copied into
	/// autoSignIn and saved for Start to restore.
	/// </summary>
	public void ToggleAutoSignIn(){
		ui.autoSignIn.fillCenter = !ui.autoSignIn.fillCenter;
		autoSignIn = ui.autoSignIn.fillCenter;
		ES2.Save (autoSignIn, "autoSignIn");
	}
	/// <summary>
	/// Flips between the two grass objects and saves the new volumetric state. fieldQuality is set
	/// from the negated state before the toggle, so it ends equal to the new state.
	/// </summary>
	public void ToggleVolumeGrass(){
		ui.fieldQuality.fillCenter = !volumeGrass.activeSelf;
		volumeGrass.SetActive(!volumeGrass.activeSelf);
		normalGrass.SetActive(!normalGrass.activeSelf);
		ES2.Save (volumeGrass.activeSelf, "volumeGrass");
	}
	/// <summary>
	/// Flips gameManager.hidePlayerIcons, shows the new value on the checkbox and saves it under
	/// the hidePlayerIcons key.
	/// </summary>
	public void TogglePlayerIcons(){
		gameManager.hidePlayerIcons = !gameManager.hidePlayerIcons;
		ui.playerIcons.fillCenter = gameManager.hidePlayerIcons;
		ES2.Save(gameManager.hidePlayerIcons, "hidePlayerIcons");
	}
#endregion
#region Components
	/// <summary>
	/// Maps a position index to its abbreviation. Offense: 0 QB, 1-3 WR, 4 RB, 5 TE, 6 C, 7 and 9
	/// G, 8 and 10 T. Defense: 0-1 DT, 2-3 DE, 4-5 LB, 6-8 CB, 9-10 S. Any other index returns NA.
	/// </summary>
	private string GetPositionText(bool offense, int posIndex){
		if (offense) {
			switch (posIndex) {
			case 0: return "QB";
			case 1: return "WR";
			case 2: return "WR";
			case 3: return "WR";
			case 4: return "RB";
			case 5: return "TE";
			case 6: return "C";
			case 7: return "G";
			case 8: return "T";
			case 9: return "G";
			case 10: return "T";
			}
		} else {
			switch (posIndex) {
			case 0: return "DT";
			case 1: return "DT";
			case 2: return "DE";
			case 3: return "DE";
			case 4: return "LB";
			case 5: return "LB";
			case 6: return "CB";
			case 7: return "CB";
			case 8: return "CB";
			case 9: return "S";
			case 10: return "S";
			}
		}
		return "NA";
	}
#endregion
#region Announcements
	//************
	//-----------ANNOUNCEMENTS
	//************
	public void StartAnnouncemments(string json){
		announcements = Newtonsoft.Json.JsonConvert.DeserializeObject<Announcements[]> (json);
		StartCoroutine (RunAnnouncementsQueue ());
	}
	/// <summary>
	/// Builds one ticker label per announcement from the _announcement template, in place of the
	/// earlier visit's labels, then cycles through them for as long as the menu is shown. If the
	/// JSON holds no announcements, announcementQueue[0] is read on an empty list and throws.
	/// </summary>
	IEnumerator RunAnnouncementsQueue(){
		// Labels from an earlier call are destroyed first, so each run shows only the current
		// announcements.
		foreach (TextMeshProUGUI message in announcementQueue)
			Destroy (message.gameObject);
		announcementQueue.Clear ();
		for (int i = 0; i < announcements.Length; i++) {
			announcementQueue.Add(Instantiate(_announcement).GetComponent<TextMeshProUGUI>());
			announcementQueue[i].transform.SetParent(_announcement.transform.parent);
			announcementQueue[i].transform.position = _announcement.transform.position;
			announcementQueue[i].transform.rotation = _announcement.transform.rotation;
			announcementQueue[i].transform.localScale = _announcement.transform.localScale;
			// Each label ends with a bullet, so consecutive messages stay visibly separated while
			// scrolling.
			announcementQueue[i].text = $"{announcements[i].Message} {"•"}";
		}
		// Plays the labels in order and wraps to the first after the last.
		int index = 0;
		while (onMenu) {
			// A label still on its earlier scroll is allowed to finish before it is started again.
			while (announcementQueue[index].gameObject.activeSelf)
				yield return null;
			StartCoroutine (ScrollAnnouncement (announcementQueue[index]));	
			// Waits until the label's right edge, its x plus the width of its first line, reaches
			// 0, then waits 0.25 s more. A 300-wide label moving 50 units a second gets there
			// after 6 s, so the next label starts while this one is still scrolling.
			while (onMenu && announcementQueue[index].rectTransform.anchoredPosition3D.x + announcementQueue[index].textInfo.lineInfo[0].lineExtents.max.x > 0)
				yield return null;
			yield return Yielders.Get (0.25f);
			index += 1;
			if(index > announcementQueue.Count - 1)
				index = 0;
		}
	}
	IEnumerator ScrollAnnouncement(TextMeshProUGUI message){
		message.gameObject.SetActive (true);
		// The message stops scrolling once it is fully off screen, or the menu is left. It starts
		// at x 0 and ends a further 640 plus its own width to the left. At 50 units per second, a
		// 300-wide line takes (640 + 300) / 50 = 18.8 s.
		float xTarget = -640 - message.textInfo.lineInfo[0].lineExtents.max.x; 
		message.rectTransform.anchoredPosition3D = Vector3.zero;
		while (onMenu && message.rectTransform.anchoredPosition3D.x > xTarget) {
			message.rectTransform.anchoredPosition3D += Vector3.left * Time.deltaTime * 50;
			yield return null;
		}
		// Deactivating the label lets RunAnnouncementsQueue start it again on its next pass.
		message.gameObject.SetActive (false);
	}
#endregion
	/// <summary>
	/// Carousel, pop-up and account widgets, together with the shared navigation state.
	/// </summary>
	[Serializable]
	public class UI {
		public Canvas canvas;
		/// <summary>
		/// Carousel pages in the order MoveForward steps through them.
		/// </summary>
		public Windows[] windows;
		/// <summary>
		/// Number of open side sub-windows; while it is above zero, ClosingWindow leaves the arrows
		/// hidden.
		/// </summary>
		public int openSubWindows;
		public RectTransform rightArrow;
		public RectTransform leftArrow;
		/// <summary>
		/// Index into windows of the page on screen; always updated together with starting a
		/// ChangingWindows animation.
		/// </summary>
		public int currentWindowIndex;
		/// <summary>
		/// Held true for the length of each animation coroutine. The navigation and window methods
		/// return early while it is set, except OpenWindow with force.
		/// </summary>
		public bool inTransition;
		public GameObject backPanel;
		public TextMeshProUGUI connect;
		public TextMeshProUGUI connected;
		public TextMeshProUGUI username;
		public TextMeshProUGUI steps;
		public TextMeshProUGUI stepProgress;
		public TextMeshProUGUI statPoints;
		public TextMeshProUGUI availableStatPoints;
		public Image autoSignIn;
		public Image fieldQuality;
		public Image playerIcons;
		public TextMeshProUGUI version;
		/// <summary>
		/// Stack of open pop-ups; the last entry is the one ClosingWindow closes.
		/// </summary>
		public List<GameObject> openWindow = new List<GameObject>();
		[Serializable]
		public class Windows {
			public GameObject main;
			public GameObject rotator;
		}
	}
	/// <summary>
	/// Editor widgets for one player; player is the position entry the editor reads and updates.
	/// </summary>
	[Serializable]
	public class Customize {
		public TeamManager_2m.PositionInfo player;
		public InputField name;
		public Dropdown number;
		public Dropdown skin;
		public TextMeshProUGUI speed;
		public GameObject addSpeed;
		public TextMeshProUGUI acceleration;
		public GameObject addAcceleration;
		public TextMeshProUGUI strength;
		public GameObject addStrength;
		public TextMeshProUGUI catching;
		public GameObject addCatching;
		public TextMeshProUGUI throwPower;
		public GameObject addThrowPower;
	}
	/// <summary>
	/// editingItem selects the uniform item by the numbering at RefreshColors; color_source is the
	/// template box that PopulateColors clones.
	/// </summary>
	[Serializable]
	public class CustomizeTeam {
		public InputField name;
		public Toggle showName;
		public int editingItem;
		public GameObject color_source;
		public GameObject purchaseBtn;
		public ColorGrid colorGrid = new ColorGrid();
		[Serializable]
		public class ColorGrid {
			public List<GameObject> boxes = new List<GameObject>();
			public List<RawImage> color = new List<RawImage>();
			public List<GameObject> buy = new List<GameObject>();
			public List<GameObject> selected = new List<GameObject>();
		}
	}
	/// <summary>
	/// Lifetime statistics labels. Fields starting with an underscore hold template rows, and the
	/// list of the same name holds the clones made from them.
	/// </summary>
	[Serializable]
	public class Statistics {
		public TextMeshProUGUI winEasy;
		public TextMeshProUGUI winMedium;
		public TextMeshProUGUI winHard;
		public TextMeshProUGUI winExtreme;
		public TextMeshProUGUI h2hWin;
		public TextMeshProUGUI h2hLoss;
		public TextMeshProUGUI h2hPercent;
		public TextMeshProUGUI ironStreak;
		public Players _passingSingle = new Players();
		public List<Players> passingSingle = new List<Players>();
		public Players _rushingSingle = new Players();
		public List<Players> rushingSingle = new List<Players>();
		public Players _receivingSingle = new Players();
		public List<Players> receivingSingle = new List<Players>();
		public Players _passingMulti = new Players();
		public List<Players> passingMulti = new List<Players>();
		public Players _rushingMulti = new Players();
		public List<Players> rushingMulti = new List<Players>();
		public Players _receivingMulti = new Players();
		public List<Players> receivingMulti = new List<Players>();
		public Players _defense = new Players();
		public List<Players> defense = new List<Players>();
		[Serializable]
		public class Players {
			public GameObject infoRow;
			public TextMeshProUGUI[] info;
			public GameObject statRow;
			public TextMeshProUGUI[] stat;
		}
	}
	[Serializable]
	public class Achievements {
		public Image[] QuickStrike;
		public Image[] BombsAway;
		public Image[] Methodical;
		public Image[] StayOnTheField;
		public Image[] Balanced;
		public Image[] ThrowOutThePlaybook;
		public Image[] NailBiter;
		public Image[] NoRoads;
		public Image[] ChokeArtist;
		public Image[] Epic;
	}
	/// <summary>
	/// Connect and Main are swapped by SignedOn, and the Load objects are per-board loading
	/// indicators. icon holds the platform sprites, 1 for Android entries and 0 for the others.
	/// </summary>
	[Serializable]
	public class Leaderboards {
		public GameObject Connect;
		public GameObject Main;
		public GameObject LoadTeamSingle;
		public GameObject LoadingPassingSingle;
		public GameObject LoadingRushingSingle;
		public GameObject LoadingReceivingSingle;
		public Sprite[] icon = new Sprite[2];
		public Players _teamSingle = new Players();
		public List<Players> teamSingle = new List<Players>();
		public Players _passingSingle = new Players();
		public List<Players> passingSingle = new List<Players>();
		public Players _rushingSingle = new Players();
		public List<Players> rushingSingle = new List<Players>();
		public Players _receivingSingle = new Players();
		public List<Players> receivingSingle = new List<Players>();
		[Serializable]
		public class Players {
			public GameObject infoRow;
			public TextMeshProUGUI[] info;
			public GameObject statRow;
			public TextMeshProUGUI[] stat;
		}
	}
}
