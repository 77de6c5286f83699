/*
 * Spawns globin objects at a random screen edge above the ground and hands each one to its own
 * script to fly across the screen. For its whole lifetime it also stays subscribed to
 * quick-time-event readiness and prestige events.
 */
using UnityEngine;
using KingdomTapTapTitans.Prestige;

public class GlobinController : Singleton<GlobinController> {

    #region Variables

    public GameObject globinPrefab;

    #endregion

    #region MonoBehaviour Methods

    void Awake() {
        QTEController.Instance.OnQTEReady += OnQTEReady;
        PrestigeModel.Instance.prestigeDelegate += PrestigeHandler;
    }

    void OnDestroy() {
        QTEController.Instance.OnQTEReady -= OnQTEReady;
        PrestigeModel.Instance.prestigeDelegate -= PrestigeHandler;
    }

    #endregion

    #region Event Handlers

    void OnQTEReady(QTEType type) {
    }

    #endregion

    #region methods

    /// <summary>
    /// The x position is the left or right screen edge, where half the width is the orthographic
    /// size times the aspect. The y position is random from the ground up to 5 units above it, and
    /// z is -12.
    /// </summary>
    public void SpawnGlobin(float time = 120) {
        GameObject globin = GameObject.Instantiate(globinPrefab);
        float directionMultiplier = 1;
        if (Random.value < 0.5f) {
            directionMultiplier = -1;
        }

        float groundHeight = BackgroundModel.Instance.GetGroundPos().y;
        float halfScreenWidth = MainCamera.Instance.camera.orthographicSize * MainCamera.Instance.camera.aspect;

        globin.transform.localPosition = new Vector3(halfScreenWidth * directionMultiplier, Random.Range(groundHeight, (groundHeight + 5)), -12);

        GlobinScript globinScript = globin.GetComponent<GlobinScript>();
        globinScript.InitAndFlyInGlobin(time);
    }

    #endregion

    #region Event Handlers

    void PrestigeHandler() {

    }

    #endregion
}
