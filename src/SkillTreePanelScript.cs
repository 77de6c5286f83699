using System;
using UnityEngine;

/// <summary>
/// The skill tree. PanelModel keeps one and reuses it, so closing hides its main container instead
/// of destroying it; the next CreateSkillTreePanel shows it again. The tree itself belongs to the
/// skill tree job.
/// </summary>
public class SkillTreePanelScript : PanelScript
{
	public GameObject mainContainer;

	public void Init(int startingSkillIndex)
	{
		throw new NotImplementedException();
	}

	public override void DestroyPanel()
	{
		mainContainer.SetActive(false);
	}
}
