/*
 * A panel of language buttons. Each click plays a tap sound, sets that language in
 * LocalizationModel and destroys the panel. UpdateSelectedLanguageUI tints the current language's
 * button and moves the checkmark to its row.
 */
using UnityEngine;
using TMPro;

public class LanguageSelectPanelScript : PanelScript
{
	public LanguageButtonUIItem[] buttons;
	public TextMeshPro languageTitleText;
	public GameObject checkmark;

	protected override void Awake()
	{
		base.Awake();

		for (int i = 0; i < buttons.Length; i++)
		{
			// Copied to a local so each handler keeps its own button's language.
			Language language = buttons[i].language;
			buttons[i].OnClick += () =>
			{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
				SetLanguage(language);
			};
		}
	}

	void SetLanguage(Language language)
	{
		Singleton<LocalizationModel>.instance.SetLanguage(language);
		DestroyPanel();
	}

	public void UpdateSelectedLanguageUI()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].language == LocalizationModel.currentLanguage)
			{
				buttons[i].background.color = new Color(0.23f, 0.23f, 0.3f);

				Vector3 pos = new Vector3(checkmark.transform.localPosition.x, buttons[i].transform.localPosition.y, checkmark.transform.localPosition.z);
				GHTool.MoveToLocal(checkmark, pos);
				break;
			}
		}
	}
}
