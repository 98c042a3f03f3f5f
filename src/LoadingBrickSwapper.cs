/*
 * Each time the object is enabled, this swaps in a random brick. It destroys the previous brick,
 * loads a prefab named by a random entry of availableBricks from Resources under
 * Prefabs/LoaderBricks, and parents it here. The new brick then gets a random color from
 * availableColors, a random tilt and a fixed scale.
 */
using UnityEngine;

public class LoadingBrickSwapper : MonoBehaviour {

    public GameObject currentBrick;

    public string[] availableBricks;
    public Material[] availableColors;

    void OnEnable()
    {
        if (currentBrick != null)
        {
            Destroy(currentBrick);
        }

        int randomIndex = Random.Range(0, availableBricks.Length);
        currentBrick = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/LoaderBricks/" + availableBricks[randomIndex]));
        currentBrick.transform.parent = transform;
        currentBrick.transform.localPosition = Vector3.zero;
        currentBrick.transform.localRotation = Quaternion.identity;

        randomIndex = Random.Range(0, availableColors.Length);
        Color newColor = availableColors[randomIndex].color;
        Material newMat = currentBrick.GetComponent<MeshRenderer>().material;
        newMat.color = newColor;

        currentBrick.GetComponent<MeshRenderer>().material = newMat;

        // Forward is random, and adding three times world up keeps the brick's up axis leaning
        // upward. This world rotation replaces the identity local rotation set above.
        currentBrick.transform.rotation = Quaternion.LookRotation(Random.insideUnitSphere, (Random.insideUnitSphere + (Vector3.up * 3)).normalized);

        currentBrick.transform.localScale = Vector3.one * 0.7f;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
