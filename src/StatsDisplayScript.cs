/*
 * Shows the player's damage, DPS and mana figures on the HUD and keeps them current from model
 * events. Awake subscribes to the game, stage and model singletons, and most of those events only
 * set needToRefresh; a repeating 0.5 s invoke of RefreshPlayerStats then rebuilds the texts once
 * per flagged interval. Live DPS is separate: DamageDealtToMonsterHandler adds non-helper hits to
 * a running sum that Update turns into a smoothed rate every 0.3 s. The mana bar is drawn by
 * ManaChangedHandler, which scales the bar, moves a white marker to its end and animates a delay
 * bar after mana drops.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class StatsDisplayScript : Singleton<StatsDisplayScript>
{
	public GameObject petDamageGO;
	public GameObject tapDamageGO;
	public GameObject currentDPSGO;
	public GameObject helperDPSGO;
	
	public TextMeshPro petDamageText;
	public TextMeshPro tapDamageText;
    public TextMeshPro currentDPSText;
	public TextMeshPro helperDPSText;
	public TextMeshPro manaText;
	public tk2dSlicedSprite manaBarBGSprite;
	public tk2dSprite manaBarWhiteSprite;
	public tk2dSlicedSprite manaBarSprite;
	public tk2dSlicedSprite manaBarDelaySprite;

	/// <summary>
	/// Countdown to the next DPS update; it starts at 0, so the first update runs on the second
	/// frame, once the first subtraction makes it negative.
	/// </summary>
	float timer;
    double accumulatedNonHelperDmg = 0;
    double prevNonHelperDmg = 0;

	/// <summary>
	/// Full bar width, read once in Awake from the background sprite; the fill and marker are
	/// measured against it.
	/// </summary>
	float MANA_BAR_TOTAL_LENGTH;
	Vector3 MANA_BAR_WHITE_BEGIN_POS;
	/// <summary>
	/// Mana seen on the previous bar update; a drop below it starts the delayed bar animation.
	/// </summary>
	double previousMana;

	float CURRENT_DPS_REFRESH_RATE = 0.3f;
	bool needToRefresh = true;

	void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<StageLogicController>.instance.DamageDealtToMonsterDelegate += DamageDealtToMonsterHandler;
		Singleton<PlayerModel>.instance.ManaChangedDelegate += ManaChangedHandler;
        
		// The method is found by its name string, so renaming RefreshPlayerStats silently stops
		// the periodic refresh.
		InvokeRepeating("RefreshPlayerStats", 0.5f, 0.5f);
		Singleton<PlayerModel>.instance.ManaChangedDelegate += delegate(double amount) {
			SetNeedToRefresh();
		};

		Singleton<PlayerModel>.instance.ManaCapChangedDelegate += delegate(double amount) {
			SetNeedToRefresh();	
		};

		Singleton<PlayerModel>.instance.ManaRegenChangedDelegate += delegate(double amount) {
			SetNeedToRefresh();			
		};

		Singleton<PlayerModel>.instance.TapDamageChangedDelegate += delegate(double amount) 
		{
			SetNeedToRefresh();		
		};

        Singleton<HelperModel>.instance.HelperUpgradeDelegate += delegate(HelperInfo amount)
		{
			SetNeedToRefresh();	
		};

		Singleton<HelperModel>.instance.HelperSkillUpdatedDelegate += delegate(HelperSkillInfo amount) {
			SetNeedToRefresh();
		};

		Singleton<PetModel>.instance.PetDamageChangedDelegate += delegate(double amount) {
			SetNeedToRefresh();
		};

		Singleton<EquipmentModel>.instance.EquipmentModifierChangedDelegate += SetNeedToRefresh;

		// These reads must run before AutoResize and any mana event, since ManaChangedHandler
		// depends on both values.
		MANA_BAR_TOTAL_LENGTH = manaBarBGSprite.dimensions.x;
		MANA_BAR_WHITE_BEGIN_POS = manaBarSprite.transform.localPosition - Vector3.forward * 0.1f;

		AutoResize();
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
	}

    void Start()
	{
		// Runs here rather than in Awake so that fonts and texts are set once all objects have
		// woken.
		LanguageChanged(LocalizationModel.currentLanguage);
	}

	void AutoResize()
	{
        // Scale and heights are straight lines in the camera aspect; for example an aspect of
        // 0.5625 gives a scale of about 1.0, a tap/helper height of about 3.40 and a pet/DPS
        // height of about 4.90.
        float ratio = Singleton<HUD>.instance.HUDCamera.aspect;
        
        float scale = -1.066f * ratio + 1.6f;
        Vector3 vectorScale = new Vector3(scale, scale, scale);
        
		petDamageGO.transform.localScale = vectorScale;
		tapDamageGO.transform.localScale = vectorScale;
		currentDPSGO.transform.localScale = vectorScale;
		helperDPSGO.transform.localScale = vectorScale;
	
        float ypos = -3.733f * ratio + 5.5f;
		tapDamageGO.transform.localPosition = new Vector3(tapDamageGO.transform.localPosition.x, ypos, tapDamageGO.transform.localPosition.z);
		helperDPSGO.transform.localPosition = new Vector3(helperDPSGO.transform.localPosition.x, ypos, helperDPSGO.transform.localPosition.z);

		// The pet and DPS rows share a second, higher line, so wider screens pull all four rows
		// down.
		ypos = -5.33f * ratio + 7.9f;
		petDamageGO.transform.localPosition = new Vector3(petDamageGO.transform.localPosition.x, ypos, petDamageGO.transform.localPosition.z);
		currentDPSGO.transform.localPosition = new Vector3(currentDPSGO.transform.localPosition.x, ypos, currentDPSGO.transform.localPosition.z);
	}

	void OnDestroy()
	{
		// Removes only the named handlers; the inline lambdas added in Awake cannot be removed by
		// reference.
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		Singleton<StageLogicController>.instance.DamageDealtToMonsterDelegate -= DamageDealtToMonsterHandler;
		Singleton<PlayerModel>.instance.ManaChangedDelegate -= ManaChangedHandler;
		Singleton<EquipmentModel>.instance.EquipmentModifierChangedDelegate -= SetNeedToRefresh;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
	}

	void Update()
	{
        if (timer < 0)
        {
            // Consider double buffering, 75/25 ratio seems to work well.
            double currentMeleeDPS = accumulatedNonHelperDmg/CURRENT_DPS_REFRESH_RATE;
            
            double currentHelperDPS = Singleton<HelperModel>.instance.GetAllHelperDPS();
            // Mixes 75% of this window with 25% of the last; for example 30 damage now (100 DPS)
            // and a previous 60 DPS gives 75 + 15 = 90.
            double bufferedNonHelperDMG = (currentMeleeDPS * 0.75) + (prevNonHelperDmg * 0.25);
            
            // Stores the raw rate, not the blended one, so each output blends only two windows.
            prevNonHelperDmg = currentMeleeDPS;

            currentDPSText.text = GHTool.ShowDoubleInShortString(bufferedNonHelperDMG + currentHelperDPS);
            // Clears the sum so each window counts only the hits since the last update.
            accumulatedNonHelperDmg = 0;
            timer = CURRENT_DPS_REFRESH_RATE;
        }

        timer -= Time.deltaTime;
	}

    void DamageDealtToMonsterHandler(double damage, DamageType damageType)
    {
        // Helper damage is skipped here because Update adds the model's helper DPS directly.
        if (damageType != DamageType.Helper)
            accumulatedNonHelperDmg += damage;
    }

	void GameLoadedHandler()
	{
		// Setting the stored mana above the cap makes the first bar update count as a drop, so the
		// delay bar animates to the loaded level.
		previousMana = Singleton<PlayerModel>.instance.currentManaCap + 1;
		needToRefresh = true;
		RefreshPlayerStats();
	}
	
	bool isFly = false;
	
	public void FlashManaBar()
	{
		// The flag is cleared one frame after the coroutine starts, while the fade chain runs on
		// through its callbacks, so it only blocks repeat calls within that frame.
		if(!isFly)
		{
			isFly = true;
			StopCoroutine("FlashManaBarHelper");
			StartCoroutine("FlashManaBarHelper");
		}		
	}
	
	IEnumerator FlashManaBarHelper()
	{
		GHDebug.Log("Color changing", null);
		// Snaps to white at once, then makes five 0.3 s fades alternating between the tint and
		// white and ending on the tint, about 1.5 s in all.
		GHTool.FadeTo(manaBarSprite.gameObject, new Color(1f,1f,1f,1f), 0, 0, false, null, delegate()
		{
			GHTool.FadeTo(manaBarSprite.gameObject, new Color(0.1215f, 0.945f, 1f, 1f), 0.3f, 0, false, null, delegate()
			{
				GHTool.FadeTo(manaBarSprite.gameObject, new Color(1f,1f,1f,1f), 0.3f, 0, false, null, delegate()
				{
					GHTool.FadeTo(manaBarSprite.gameObject, new Color(0.1215f, 0.945f, 1f, 1f), 0.3f, 0, false, null, delegate()
					{
						GHTool.FadeTo(manaBarSprite.gameObject, new Color(1f,1f,1f,1f), 0.3f, 0, false, null, delegate()
						{
							GHTool.FadeTo(manaBarSprite.gameObject, new Color(0.1215f, 0.945f, 1f, 1f), 0.3f, 0, false, null, delegate()
							{
							});
						});
					});
				});
			});
		});	
		
		yield return null;
		
		isFly = false;
	}
	
	void ManaChangedHandler(double manaAmount)
	{
		// Mana Bar
		float currentLength = 0;
		float pct = 0;
		// With a cap of zero or less the fraction stays 0, which avoids dividing by zero and shows
		// an empty bar.
		if (Singleton<PlayerModel>.instance.currentManaCap > 0)
		{
			pct = Singleton<PlayerModel>.instance.currentMana / Singleton<PlayerModel>.instance.currentManaCap;
			currentLength = MANA_BAR_TOTAL_LENGTH * pct;
		}
		manaBarSprite.transform.localScale = new Vector2(pct, 1);

		// Only a drop triggers the delay bar, so it trails behind spent mana while gains snap the
		// main bar at once.
		if(previousMana > Singleton<PlayerModel>.instance.currentMana)
		{
			StartCoroutine(ManaAnim(pct));
		}
		
		previousMana = Singleton<PlayerModel>.instance.currentMana;

		// Takes twice the world x of the screen corner as a screen-to-world factor and scales the
		// bar length by it over 1080; for example a factor of 6 and a length of 540 places the
		// marker 3 units from its start.
		float pixelToScreenCoeff = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)).x * 2;
		float length = (pixelToScreenCoeff*currentLength)/1080;
		manaBarWhiteSprite.transform.localPosition = new Vector3(MANA_BAR_WHITE_BEGIN_POS.x + length, MANA_BAR_WHITE_BEGIN_POS.y, MANA_BAR_WHITE_BEGIN_POS.z); //Hard-coded to prevent overlap
	}

	IEnumerator ManaAnim(float percentage)
	{
		// Waits 0.75 s before shrinking the delay bar over 0.25 s; several quick drops each start
		// their own tween.
		yield return new WaitForSeconds(0.75f);
		LeanTween.scale(manaBarDelaySprite.gameObject, new Vector3(percentage, 1, 1), 0.25f);
	}

	void SetNeedToRefresh()
	{
		needToRefresh = true;
	}

	public void RefreshPlayerStats()
	{
		// Returns at once unless an event, a game load or a language change has set the flag since
		// the last rebuild.
		if(!needToRefresh)
			return;

		needToRefresh = false;
		
		// Redraws the bar with the same numbers the text shows; the handler reads the model itself
		// and ignores its argument.
		ManaChangedHandler(Singleton<PlayerModel>.instance.currentMana);
		
		// Mana values are floored for display.
		string colorString = "<#34f5ff>" + Mathf.FloorToInt(Singleton<PlayerModel>.instance.currentMana).ToString() + 
                            "/" + 
				  			Mathf.FloorToInt(Singleton<PlayerModel>.instance.currentManaCap).ToString();
		
		// Regen is stored per second and multiplied by 60 for the per-minute label.
		string manaGainString = "<#959595>" + GHTool.Format(LocalizationModel.GetLocalizedString("(REGEN_[XXX]/min)"), GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.currentManaRegen*60, true));
		
		manaText.text = colorString + " " + manaGainString;

		// The pet row stays hidden until the pet model reports that pets have started, and its
		// text is only updated while it is shown.
		if(Singleton<PetModel>.instance.StartedGivingPets())
		{
			petDamageText.text = GHTool.ShowDoubleInShortString(Singleton<PetModel>.instance.currentDamage);
			petDamageGO.SetActive(true);
		}
		else
		{
			petDamageGO.SetActive(false);
		}

		tapDamageText.text = GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.currentDamage);
        helperDPSText.text = GHTool.ShowDoubleInShortString(Singleton<HelperModel>.instance.GetAllHelperDPS());
	}

	void LanguageChanged(Language l)
	{
		Singleton<LocalizationModel>.instance.SetFont(petDamageText);
		Singleton<LocalizationModel>.instance.SetFont(tapDamageText);
        Singleton<LocalizationModel>.instance.SetFont(currentDPSText);
		Singleton<LocalizationModel>.instance.SetFont(helperDPSText);
		Singleton<LocalizationModel>.instance.SetFont(manaText);
		
		// Fonts alone do not re-localise the regen label, so the flag is forced and the texts are
		// rebuilt at once.
		SetNeedToRefresh();
		RefreshPlayerStats();
	}
}
