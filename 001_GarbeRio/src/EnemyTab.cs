/*
 * A Unity component that shows one enemy choice. Awake caches its child labels and the face
 * anchor. Either Init overload then stores an EnemyScenario, fills the name, scenario and level
 * labels, parents the given hero image under the face anchor and activates the whole tab. Because
 * Init uses what Awake cached, it must run after Awake.
 */
using UnityEngine;
using System;

using GarbeRio.GameEngine;



public class EnemyTab : MonoBehaviour {
	SpriteText scenarioLabel;
	SpriteText heroLevelLabel;    
	SpriteText heroNameLabel;

	Transform heroImagePosition;
	
	[HideInInspector]
	public EnemyScenario scenario;

	void Awake() {
		scenarioLabel = transform.FindChild("ScenarioLabel").gameObject.GetComponent<SpriteText>();
		heroNameLabel = transform.FindChild("HeroNameLabel").gameObject.GetComponent<SpriteText>();
		heroLevelLabel = transform.FindChild("HeroLevelLabel").gameObject.GetComponent<SpriteText>();
		
		heroImagePosition = transform.FindChild("EnemyFace").gameObject.transform;

		// This catches children that were found but have no SpriteText component;
		// heroImagePosition is not checked.
		if(scenarioLabel == null || heroNameLabel == null || heroLevelLabel == null) {
			throw new Exception("Enemy tab Label(s) were missing!");
		}
	}
	
	public void Init(EnemyScenario.ScenarioType scenarioType, Hero hero, int level, int heroIndex, GameObject heroImage) {
		// Here the star rating is derived from level alone, while the other overload keeps the
		// rating already stored in the scenario.
		int stars = SinglePlayerGame.GetStarRatingForLevel(level);
		this.scenario = new EnemyScenario(scenarioType, hero, level, stars, heroIndex);
		
		heroNameLabel.Text = Translations.GetString(hero.NameKey).ToUpper();
		scenarioLabel.Text = EnemyScenario._GetScenarioName(scenarioType);
		heroLevelLabel.Text = string.Format(Translations.GetString(1381), level);
		
		SetHeroImage(heroImage);

        gameObject.SetActiveRecursively(true);
	}
	
	public void Init(EnemyScenario scenario, GameObject heroImage) {
		this.scenario = scenario;
		
		heroNameLabel.Text = Translations.GetString(scenario.hero.NameKey).ToUpper();
		scenarioLabel.Text = scenario.GetScenarioName();
		heroLevelLabel.Text = string.Format(Translations.GetString(1381), scenario.level);
		
		SetHeroImage(heroImage);
		
		gameObject.SetActiveRecursively(true);
	}

	private void SetHeroImage(GameObject heroImage) {
		// Sets the parent first, then copies the anchor's world position, so the image lands
		// exactly on the face anchor.
		heroImage.transform.parent = heroImagePosition;
		heroImage.transform.position = heroImagePosition.position;
	}
}
