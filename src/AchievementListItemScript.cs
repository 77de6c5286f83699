using UnityEngine;
using TMPro;

/// <summary>
/// One row of the achievements panel: the next goal of its type, the progress toward it, and the
/// collect button with the goal's diamonds, shown once the goal is reached.
/// </summary>
public class AchievementListItemScript : MonoBehaviour
{
	public TextMeshPro nameText;
	public TextMeshPro progressText;
	public tk2dUIItem collectButton;
	public TextMeshPro collectButtonText;

	private AchievementType type;

	public void Init(AchievementType type)
	{
		this.type = type;
		collectButton.OnClick += CollectButtonClick;
		Refresh();
	}

	void OnDestroy()
	{
		collectButton.OnClick -= CollectButtonClick;
	}

	void CollectButtonClick()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<AchievementModel>.instance.Collect(type);
		Refresh();
	}

	void Refresh()
	{
		AchievementModel model = Singleton<AchievementModel>.instance;
		double goal = model.GetNextGoal(type);
		double progress = model.GetAchievmentInfo(type).progress;
		bool done = goal < 0;
		nameText.text = GHTool.Format(LocalizationModel.GetLocalizedString("ACHIEVEMENT_" + type), GHTool.ShowDoubleInShortString(done ? progress : goal, false));
		progressText.text = done ? LocalizationModel.GetLocalizedString("ACHIEVEMENT_DONE")
			: GHTool.ShowDoubleInShortString(System.Math.Min(progress, goal), false) + "/" + GHTool.ShowDoubleInShortString(goal, false);
		bool collectable = model.IsCollectable(type);
		collectButton.gameObject.SetActive(collectable);
		collectButtonText.gameObject.SetActive(collectable);
		collectButtonText.text = GHTool.Format(LocalizationModel.GetLocalizedString("COLLECT_DIAMONDS"), model.GetNextReward(type));
	}
}
