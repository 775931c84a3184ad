using System;
using UnityEngine;
using GarbeRio.GameEngine;

/// Attached to UI Sprites that represent the button to target a player as the target of a spell.
public class IfHeroButton : MonoBehaviour {
	
	public enum LocalOrOpponent {
		LOCAL,
		OPPONENT
	}
	public LocalOrOpponent localOrOpponent;
	
	/// references to the sub sprites in our prefab
	private IfTargeting targeting;
	private FontLoader heroName;

	/// Flag to check if tutorial is applicable
	private bool isTutorial = false;
	
	/// <summary>
	/// Initialization, including setup of subbuttons and components.
	/// Subscribe to events from the game engine to detect when the game starts.
	/// Subscribe to tutorial events if tutorial is going on.
	/// </summary>
	private void Start () {
		// Both child objects must exist in the prefab under these exact names, or the lookups
		// fail.
		targeting = gameObject.transform.FindChild("Hero targeting").GetComponent<IfTargeting>();
		heroName = gameObject.transform.FindChild("Hero name").GetComponent<FontLoader>();
		Game.Instance.GameStarting += HandleGameStarting;
		
		// Tutorial handlers are only attached if the tutorial had started when this button
		// started; isTutorial records that so OnDisable removes exactly what was added.
		if (TutorialManager.GameStarted)
		{
			TutorialUIController.ShowTutorialParticlesEvent += ShowTutorialParticlesHandler;
			TutorialUIController.HideTutorialParticlesEvent += HideTutorialParticlesHandler;
			isTutorial = true;
		}
	}
	
	/// <summary>
	/// Unsubscribe event listeners if game engine is detectable and tutorial started
	/// </summary>
	private void OnDisable() {
		// The game engine may already be gone at teardown, so only unsubscribe when it still
		// exists.
		if (Game.Instance != null)
		{
			Game.Instance.GameStarting -= HandleGameStarting;
		}
		MainGameUIController.UIModeChanged -= HandleUIModeChanged;
		if (isTutorial)
		{
			TutorialUIController.ShowTutorialParticlesEvent -= ShowTutorialParticlesHandler;
			TutorialUIController.HideTutorialParticlesEvent -= HideTutorialParticlesHandler;
			isTutorial = false;
		}
	}
	
	/// <summary>
	/// when the game starts, listen to UI Mode changes so we can enable/disable ourselves accordingly.
	/// set the hero name sub-object to the name of the appropriate hero for this button.
	/// </summary>
	void HandleGameStarting() {
		// Subscribed here rather than in Start, so mode changes are only handled once a game has
		// started; OnDisable removes it either way.
		MainGameUIController.UIModeChanged += HandleUIModeChanged;
		if (localOrOpponent == LocalOrOpponent.LOCAL) {
			heroName.SetString(Translations.GetString(Game.Instance.LocalPlayer.HeroCard.NameKey).ToUpper());
		} else {
			heroName.SetString(Translations.GetString(Game.Instance.OpposingPlayer.HeroCard.NameKey).ToUpper());
		}
	}
	
	/// <summary>
	/// When the ui mode changes, stop the "targeting sight" flashing animation. 
	/// if the new mode is hero selection, start the flashing animation.
	/// </summary>
	void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode) {
		// Stop first on every mode change, so leaving hero selection ends the flashing and
		// re-entering restarts it from a stopped state.
		targeting.StopAnimation();
		if (newMode == MainGameUIController.UI_MODE.HERO_SELECTION) {
			targeting.StartAnimation();
		}
	}
	
	/// <summary>
	/// Set if local button should glow
	/// </summary>
	void ShowTutorialParticlesHandler (TutorialParticles.PARTICLE particle)
	{
		// Unity overrides == so a destroyed button compares equal to null; the static tutorial
		// events can still call in after destruction if OnDisable did not run.
		if (this == null) {
			return;
		}

		// Tutorial cues only apply to the local player's hero button.
		if (localOrOpponent != LocalOrOpponent.LOCAL) {
			return;
		}

		if (particle == TutorialParticles.PARTICLE.HERO_BUTTON) {
			targeting.StartAnimation();
		}
	}
	
	/// <summary>
	/// Set if local button should stop glow
	/// </summary>
	void HideTutorialParticlesHandler (TutorialParticles.PARTICLE particle)
	{
		if (this == null) {
			return;
		}

		if (localOrOpponent != LocalOrOpponent.LOCAL) {
			return;
		}

		if (particle == TutorialParticles.PARTICLE.HERO_BUTTON) {
			targeting.StopAnimation();
		}
	}
}
