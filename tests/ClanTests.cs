using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class ClanTests
{
    readonly ITestOutputHelper output;
    public ClanTests(ITestOutputHelper output) { this.output = output; }

    static T Find<T>(string path = null) where T : Component
    {
        foreach (GameObject g in Engine.AllObjects)
            if (g.activeInHierarchy && (path == null || Engine.PathOf(g).EndsWith(path)) && g.GetComponent<T>() is T c) return c;
        return null;
    }
    static void Click(string path) { Find<tk2dUIItem>(path).SimulateClick(); Engine.Step(3); }

    void Screen()
    {
        foreach (GameObject g in Engine.AllObjects.Where(o => o.activeInHierarchy && Engine.PathOf(o).Contains("Clan")))
        {
            string text = g.GetComponent<TMPro.TMP_Text>()?.text ?? g.GetComponent<TextMesh>()?.text ?? g.GetComponent<UnityEngine.UI.Text>()?.text;
            if (!string.IsNullOrEmpty(text)) output.WriteLine(Engine.PathOf(g) + ": " + text);
        }
    }

    const string Other = "other-device";
    static string Member(string name, int stage) { return "{\"name\":\"" + name + "\",\"max_stage\":" + stage + ",\"current_avatar\":\"Avatar2\"}"; }

    [Fact]
    public void Scratch2()
    {
        World.Start("PlayScene", seconds: 3f);
        output.WriteLine(GameServer.Call(Other, "clan_create", "{\"name\":\"Owls\",\"description\":\"Night\",\"clan_icon\":\"ClanIcon2\",\"member\":" + Member("Ada", 10) + "}"));
        HUD.Instance.clanButton.gameObject.SetActive(true);
        Click("HUD/clanButton");
        Click("clanSearchButton");
        Engine.RunSeconds(0.5f);
        Screen();
        Click("ClanSearchListItem(Clone)/button");
        Engine.RunSeconds(0.5f);
        Screen();
        Click("ClanInfoPanel(Clone)/joinButton");
        Engine.RunSeconds(1f);
        Find<ClanChatPanel>().clanChatButton.SimulateClick(); Engine.Step();
        Engine.TypeOnKeyboard("hello"); Engine.RunSeconds(0.5f);
        Find<ClanChatPanel>().clanChatButton.SimulateClick(); Engine.Step();
        Engine.TypeOnKeyboard("again"); Engine.RunSeconds(0.5f);
        Find<ClanChatPanel>().clanChatButton.SimulateClick(); Engine.Step();
        Engine.TypeOnKeyboard(""); Engine.RunSeconds(0.5f);
        Screen();
        output.WriteLine("exceptions " + Engine.ExceptionCount + " requests " + string.Join(",", GameServer.Requests.Where(r => r.StartsWith("clan"))));
    }

    [Fact]
    public void Scratch()
    {
        World.Start("PlayScene", seconds: 3f);
        HUD.Instance.clanButton.gameObject.SetActive(true);
        PlayerModel.Instance.AddDiamonds(500, DiamondTransactionType.Server);
        Click("HUD/clanButton");
        Click("clanCreateButton");
        Find<ClanCreatePanel>().nameInput.Text = "Blades";
        Click("ClanCreatePanel(Clone)/yesButton");
        Engine.RunSeconds(1);
        Screen();
        output.WriteLine("exceptions " + Engine.ExceptionCount + " diamonds " + PlayerModel.Instance.Diamonds + " code " + AccountModel.Instance.supportCode);
    }
}
