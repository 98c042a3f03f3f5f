/*
 * Shows a reward's island model. DisplayIslandReward activates this object and starts a coroutine
 * that loads a prefab by island id, places it under the holder, and keeps the 3D GUI camera on.
 * When HideIslandReward clears the showing flag, the coroutine turns off the camera and this
 * object and destroys the model.
 */
using System.Collections;
using model.vo.island;
using UnityEngine;

public class IslandRewardDisplay : MonoBehaviour
{
    public Transform shiny;

    [SerializeField]
    private Camera guiCamera3D;
    [SerializeField]
    private Transform islandHolder;
    private IslandPreview curIsland;
    private RewardData mydata;
    private bool showing;

    void Start()
    {
    }

    public void DisplayIslandReward(RewardData rd, string islandid)
    {
        mydata = rd;
        gameObject.SetActive(true);
        StartCoroutine(eShow(islandid)); 
   }

    IEnumerator eShow(string islandid)
    {
        // Removes a model left over from an earlier display before loading the new one.
        if (curIsland != null)
        {
            Destroy(curIsland.gameObject);
        }
        // For island id "3", this loads the resource "IslandPreviewMeshes/preview_3".
        GameObject gob = Instantiate(Resources.Load("IslandPreviewMeshes/preview_" + islandid)) as GameObject;
        curIsland = gob.GetComponent<IslandPreview>();
        gob.gameObject.SetActive(true);
        gob.transform.parent = islandHolder;
        gob.transform.localPosition = Vector3.zero;
        gob.transform.localRotation = Quaternion.identity;
        guiCamera3D.enabled = true;
        gameObject.SetActive(true);
        showing = true;
        yield return null;
        // Polls the flag once per frame, so a hide request takes effect on the next frame.
        while (showing == true)
        {
            guiCamera3D.enabled = true;
            yield return null;
        }
        guiCamera3D.enabled = false;
        gameObject.SetActive(false);
        Destroy(curIsland.gameObject);
    }


    public void HideIslandReward()
    {
        showing = false;
    }
}
