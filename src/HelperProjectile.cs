using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A helper's shot: it hits the first "enemy" collider, deals its damage and goes back to its
/// queue requeueTime seconds later.
/// </summary>
public class HelperProjectile : MonoBehaviour
{
    public ParticleSystem creationPS;
    public ParticleSystem explosionPS;
    public ParticleSystem trailPS;
    public tk2dSprite projectileSprite;
    public float requeueTime;

    [HideInInspector] public double damage;
    [HideInInspector] public float destroyTimer;
    [HideInInspector] public bool hasCollided;
    [HideInInspector] public Queue<HelperProjectile> projectileQueue;

    /// <summary>
    /// Sends the shot off with its damage; it goes back to requeueTo after its hit.
    /// </summary>
    public virtual void DoAttack(double damage, Queue<HelperProjectile> requeueTo)
    {
        this.damage = damage;
        destroyTimer = 0;
        projectileQueue = requeueTo;
        hasCollided = false;
        gameObject.SetActive(true);
        if (creationPS != null)
            creationPS.Play();
        if (projectileSprite != null)
            projectileSprite.gameObject.SetActive(true);
        if (explosionPS != null)
            explosionPS.gameObject.SetActive(false);
    }

    protected virtual void OnTriggerEnter(Collider hitCollider)
    {
        if (hitCollider.tag == "enemy")
        {
            hasCollided = true;
            DoDamageToMonster();
            if (explosionPS != null)
                explosionPS.gameObject.SetActive(true);
            if (projectileSprite != null)
                projectileSprite.gameObject.SetActive(false);
            Invoke("CompleteAttack", requeueTime);
        }
    }

    protected void DoDamageToMonster()
    {
        Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(damage, DamageType.Helper);
    }

    protected virtual void CompleteAttack()
    {
        gameObject.SetActive(false);
        projectileQueue.Enqueue(this);
    }
}
