using UnityEngine;
using System;

/// <summary>
/// The clan ship: sails in and out, carries a sailor per five clan members, attacks the monster
/// and drops make-it-rain crates.
/// </summary>
public class ClanShipScript : MonoBehaviour
{
    public LWFObject ship;
    public GameObject[] sailors;
    public Vector3 offScreenPoint;
    public Vector3 shipCenter;
    public int numSailorsOnShip;

    public void SetNumberOfSailorsOnShip(int count)
    {
        numSailorsOnShip = count;
        for (int i = 0; i < sailors.Length; i++)
            sailors[i].SetActive(i < count);
    }

    public void EnterClanShip()
    {
        throw new NotImplementedException();
    }

    public void ExitClanShip()
    {
        throw new NotImplementedException();
    }

    public void Attack(double damage)
    {
        throw new NotImplementedException();
    }

    public void AddMakeItRainClanCrate(bool fromClan, string userName)
    {
        throw new NotImplementedException();
    }
}
