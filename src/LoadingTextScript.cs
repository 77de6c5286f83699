/*
 * Sets the loading label before the localization tables exist. It reads the language name saved
 * under "current_language" and falls back to LocalizationModel's device-based default. Each
 * language maps to a hard-coded string, and any language not matched keeps the English text.
 */
using UnityEngine;

public class LoadingTextScript : MonoBehaviour
{
	public TextMesh text;

	void Start()
	{
		string savedLang = PlayerPrefs.GetString("current_language", null);

		Language newLanguage = LocalizationModel.GetDefaultLanguage();
		if (!string.IsNullOrEmpty(savedLang))
		{
			// The saved string is the enum name written by LocalizationModel.SetLanguage,
			// converted back here.
			newLanguage = GHTool.GetEnum<Language>(savedLang);
		}

		string s = "LOADING...";
		switch (newLanguage)
		{
			case Language.English:
				s = "LOADING...";
				break;
			case Language.ChineseTrad:
				s = "裝載...";
				break;
			case Language.ChineseSimp:
				s = "装载...";
				break;
			case Language.Japanese:
				s = "ローディング...";
				break;
			case Language.Korean:
				s = "로드...";
				break;
			case Language.Turkish:
				s = "YÜKLENİYOR...";
				break;
			case Language.Swedish:
				// The Swedish label spans two lines of the TextMesh.
				s = "SPELET\nLASTNING...";
				break;
			case Language.French:
				s = "CHARGEMENT...";
				break;
			case Language.German:
				s = "LADEN...";
				break;
			case Language.Russian:
				s = "ЗАГРУЗКА...";
				break;
			case Language.Norwegian:
				s = "LASTING...";
				break;
			case Language.Danish:
				s = "LÆSNING...";
				break;
			case Language.Italian:
				s = "CARICAMENTO...";
				break;
			case Language.Dutch:
				s = "LADEN...";
				break;
			case Language.Spanish:
				s = "CARGANDO...";
				break;
			case Language.Portuguese:
				s = "CARREGAMENTO...";
				break;
		}

		text.text = s;
	}
}
