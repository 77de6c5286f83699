/*
 * Physics projectile that is launched by an impulse upward and sideways, damages an enemy it
 * touches, and then destroys itself. DoAttack resets its per-shot state; OnTriggerEnter freezes
 * it, applies damage, starts the explosion and may stop the trail; CompleteAttack removes the
 * object after requeueTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(Rigidbody))]
public class HelperProjectileSpecial : HelperProjectile {
    public Rigidbody rbd;
    public bool removeTrailOnExplode = true;
    
    public float upwardForce = 1f;
	public float sidewayForce = 1f;
    public float hideTime = 0.5f;

    public override void DoAttack(double damage, Queue<HelperProjectile> requeueTo){
		this.damage = damage;
		destroyTimer = 0;
        
        projectileQueue = requeueTo;
        hasCollided = false;

        if(creationPS != null)
			creationPS.Play();

        if(projectileSprite != null)
            projectileSprite.gameObject.SetActive(true);
        
        // A spawn at x > 0 is pushed left; any other x is pushed right.
        rbd.AddForce(Vector3.up * upwardForce + Vector3.right * (transform.position.x > 0 ? -1 : 1) * sidewayForce, ForceMode.Impulse);
	}

	protected override void OnTriggerEnter(Collider hitCollider){
		if(hitCollider.tag == "enemy") {
            // Kinematic stops the rigidbody so it stays at the hit point during the explosion.
            rbd.isKinematic = true;
            hasCollided = true;
            DoDamageToMonster();
			
			if(explosionPS != null) {
                if(removeTrailOnExplode)
                    Invoke("HideTrail", hideTime);
                explosionPS.gameObject.SetActive(true);
			}

            if(projectileSprite != null)
                projectileSprite.gameObject.SetActive(false);

			Invoke("CompleteAttack", requeueTime);
		}
	}

	private void HideTrail() {
        trailPS.Stop();
        // GetComponentsInChildren includes trailPS itself, so every system in the trail stops
        // looping and emitting.
        ParticleSystem[] allParticles = trailPS.transform.GetComponentsInChildren<ParticleSystem>();

        for(int i = 0; i < allParticles.Length; i++) {
            allParticles[i].loop = false;
            allParticles[i].Stop();
        }
        
	}

	protected override void CompleteAttack() {
        Destroy(gameObject);
	}
}
