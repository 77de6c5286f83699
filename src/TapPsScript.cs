/*
 * Plays one tap particle burst near a point and returns itself to its pool 0.6 seconds after
 * PlayPs resets the timer.
 */
using UnityEngine;



public class TapPsScript : Recyclable
{
    float REMOVE_TIME = 0.6f;	
    float removeTimer = 0;
    Vector3 SparkRotation = Vector3.zero;

    public ParticleSystem TapPS;    
    public GameObject SpikePS;
    
    /// <summary>
    /// An instance enabled with the timer at zero recycles itself on its first Update unless PlayPs
    /// runs first in that frame.
    /// </summary>
    void Update()
    {
        if( this.gameObject.activeSelf && removeTimer <= 0 )
            Recycle();
        removeTimer -= Time.deltaTime;
    }

    public void Init()
    {
    }

    public void PlayPs(Vector3 position)
    {

        removeTimer = REMOVE_TIME;

        // Depth comes from a constant, and the offset below then subtracts 33. For input (2, 3), x
        // lands in 1.2 to 2.8, y in 2.2 to 3.8, and z is TAP_PS_Z minus 33.
        position.z = GHConst.TAP_PS_Z;

        float randomOffset = 0.8f;
        transform.position = position + new Vector3(Random.Range(-1 * randomOffset, randomOffset), Random.Range(-1 * randomOffset, randomOffset), -33f);

        // A random angle turns the spike effect, so repeated taps don't look alike.
        SparkRotation = new Vector3(0, 0, Random.Range(0f, 360f));
        SpikePS.transform.localEulerAngles = SparkRotation;



        TapPS.Play();
    }
}
