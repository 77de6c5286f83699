/*
 * This component sits on each background prefab and holds its ground and platform objects.
 * Platform slots are indexed by PlatformPosition's integer value, so the platforms array must
 * follow that enum's order. At Start each platform is shown or hidden from BackgroundModel's
 * flags, and a newly unlocked platform rises into place with a particle burst.
 */
using UnityEngine;
using System.Collections;

public class BackgroundScript : MonoBehaviour
{
    public GameObject[] platforms;
    public GameObject ground;

    public void Start()
    {
        ground.transform.position = new Vector3(ground.transform.position.x, ground.transform.position.y, GHConst.GROUND_Z);
        for (int x = 0; x < platforms.Length; x++)
        {
            platforms[x].SetActive(Singleton<BackgroundModel>.instance.platformUnlockedDict[(PlatformPosition)x]);
        }
    }

    public void SetPlatformAvailable(PlatformPosition position, ParticleSystem ps)
    {
        // Passing All or an already unlocked position skips the animation and activates every
        // platform.
        if (position != PlatformPosition.All && !Singleton<BackgroundModel>.instance.platformUnlockedDict[position])
        {
            // Each platform moves back along Z by half a unit per enum value, so value 3 moves
            // +1.5.
            platforms[(int)position].transform.position += (int)position * Vector3.forward * 0.5f;
            StartCoroutine(PlatformRiseAnim(platforms[(int)position], ps));
        }
        else
        {
            for (int i = 0; i < platforms.Length; i++)
            {
                platforms[i].SetActive(true);
            }
        }
    }

    IEnumerator PlatformRiseAnim(GameObject platform, ParticleSystem ps)
    {
        platform.SetActive(true);
        var platformOriginalPos = platform.transform.position;
        var platformHeight = platform.GetComponent<tk2dSprite>().GetBounds().size.y / 2;
        // The platform starts one full sprite height below its final spot, and the particles sit
        // at its base just in front.
        platform.transform.position -= Vector3.up * platformHeight * 2;

        ps.transform.position = platformOriginalPos - Vector3.up * platformHeight - Vector3.forward * 0.5f;
        ps.Play();

        LeanTween.move(platform, platformOriginalPos, 0.2f).setEase(LeanTweenType.easeInCubic);
        yield return new WaitForSeconds(0.5f);
    }
}
