using System;
using UnityEngine;
using Xunit;
[Collection("engine")]
public class ScratchI12
{
    [Fact]
    public void Where()
    {
        World.Start("PlayScene", seconds: 0f);
        GlobinScript g = null;
        while ((g = UnityEngine.Object.FindObjectOfType<GlobinScript>()) == null) Engine.Step();
        Console.WriteLine("spawn t=" + Time.time + " pos=" + g.transform.position);
        for (int i = 0; i < 30; i++) { Engine.RunSeconds(1f); Vector3 s = Camera.main.WorldToScreenPoint(g.transform.position); Console.WriteLine("t=" + Time.time + " pos=" + g.transform.position + " screen=" + s); }
    }
}
