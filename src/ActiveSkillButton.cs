using UnityEngine;
using TMPro;

/// <summary>
/// HUD button of one active skill; HUD registers it by activeSkillID. The cast button casts the
/// skill (short of mana, the mana bar flashes; not learnt yet, the skill's panel opens); the
/// upgrade button opens the skill's panel, where it is learnt and levelled. The status text
/// shows the level and mana cost, the seconds left while the skill runs, then the cooldown left.
/// </summary>
public class ActiveSkillButton : MonoBehaviour
{
    public ActiveSkillID activeSkillID;
    public tk2dUIItem castButton;
    public tk2dUIItem upgradeButton;
    public TextMeshPro statusText;

    void Awake()
    {
        castButton.OnClick += CastButtonClick;
        upgradeButton.OnClick += OpenPanel;
    }

    void OnDestroy()
    {
        castButton.OnClick -= CastButtonClick;
        upgradeButton.OnClick -= OpenPanel;
    }

    void Update()
    {
        string text = GetStatus();
        if (statusText.text != text)
            statusText.text = text;
    }

    void CastButtonClick()
    {
        ActiveSkillModel model = Singleton<ActiveSkillModel>.instance;
        if (model.GetSkillLevel(activeSkillID) <= 0)
        {
            OpenPanel();
        }
        else if (!model.CastSkill(activeSkillID))
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.Unavailable, AudioGroupEnum.SoundEffects, 1f);
            ActiveSkillInfo info = model.GetSkillInfo(activeSkillID);
            if (!model.IsSkillActive(activeSkillID) && info.cooldownTimer <= 0)
                Singleton<StatsDisplayScript>.instance.FlashManaBar();
        }
    }

    void OpenPanel()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        Singleton<PanelModel>.instance.CreateActiveSkillPanel(activeSkillID);
    }

    string GetStatus()
    {
        ActiveSkillModel model = Singleton<ActiveSkillModel>.instance;
        ActiveSkillInfo info = model.GetSkillInfo(activeSkillID);
        string name = LocalizationModel.GetLocalizedString("ACTIVE_SKILL_NAME_" + activeSkillID);
        int level = model.GetSkillLevel(activeSkillID);
        if (info == null || level <= 0)
            return name + "\n" + LocalizationModel.GetLocalizedString("ACTIVE_SKILL_LEARN_BUTTON");
        if (info.activeTimer > 0)
            return name + "\n" + GHTool.Format(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_RUNNING"), Mathf.CeilToInt(info.activeTimer));
        if (info.cooldownTimer > 0)
            return name + "\n" + GHTool.Format(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_COOLDOWN"), Mathf.CeilToInt(info.cooldownTimer));
        return name + " " + GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), level) + "\n"
            + GHTool.Format(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_MANA"), Mathf.CeilToInt(info.GetManaCost()));
    }
}
