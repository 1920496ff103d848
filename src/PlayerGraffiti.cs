/*
 * Places graffiti decals where the camera ray hits and tracks which spray the player has selected.
 * Update refreshes a cached hit point each frame. Paint, called by the controller, picks a decal
 * from currentSpray and Yarn variables, counts poster placements, and starts Victory sequences at
 * tutorial milestones. currentSpray is -1 for random, 0 to ActiveSprays-1 for sprays, and
 * ActiveSprays for the poster slot when $poster is set. The change-spray handlers cycle through
 * these values and briefly show the choice on a HUD image.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using kTools.Decals;
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

public class PlayerGraffiti : MonoBehaviour
{
    PlayerController player;

    /// <summary>
    /// The hit stored as a ray: origin is the surface point and direction is the surface normal. It
    /// is null when nothing was hit.
    /// </summary>
    Ray? hitPoint;
    public bool hasTarget => hitPoint != null;

    // Deployable Graffiti
    public DecalData[] sprays;
    public DecalData trashSpray;
    public Sprite[] textures;
    public Sprite trashtexture;
    public Sprite randomImage;
    public float currentSpray;
    public float zOffset = 1f;
    public Image sprayUI;
    Coroutine hide;
    Yarn.Unity.NPC pup;
    Yarn.Unity.NPC crash;

    /// <summary>
    /// Posters placed so far; Paint stops placing posters once this reaches 4.
    /// </summary>
    int postersUp;

    
    void Start()
    {

        player = GetComponent<PlayerController>();
        pup = GameObject.Find("Pup").GetComponent<Yarn.Unity.NPC>();
        crash = GameObject.Find("Crash").GetComponent<Yarn.Unity.NPC>();
        sprayUI = GameObject.Find("GraffitiSelector").GetComponent<Image>();
        hide = StartCoroutine(HideUI());
        postersUp = 0;
        StartCoroutine(RemoveGraffitiPools());
        
    }


    /// <summary>
    /// Waits for one physics step, then destroys any decal pools that exist for the spray decals.
    /// </summary>
    public IEnumerator RemoveGraffitiPools()
    {
        yield return new WaitForFixedUpdate();
        foreach (DecalData spray in sprays)
        {
            if (DecalSystem.HasDecalPool(spray))
            {
                DecalSystem.DestroyDecalPool(spray);
            }
        }

        if (DecalSystem.HasDecalPool(trashSpray))
        {
            DecalSystem.DestroyDecalPool(trashSpray);
        }

        Debug.Log("Pools Removed!!!");
    }

    void Update()
    {
        // Casts up to 20 units along the camera ray against layer mask 1025.
        if (Physics.Raycast(player.playerCamera.GetRay(), out RaycastHit hit, 20, 1025))
        {
            hitPoint = new Ray(hit.point, hit.normal);
        }
        else
        {
            hitPoint = null;
        }
    }

    // return true if the player has target and can place a tag.
    public bool Paint()
    {
        // Nothing is placed without a target, during the end scene, or when no sprays are active.
        // The false result keeps the controller from calling the skater's paint action.
        if (hitPoint is Ray ray && !player.endScene)
        {

            float numActive = player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$ActiveSprays").AsNumber;
            // do graffiti here
            if(numActive != 0){
                float numSprays = numActive;
                
                // While $newPoster is set, every tag is a poster. The first three update the
                // tracker. The fourth hides it, sets $putUpPoster, clears $newPoster and starts
                // Victory with crash.
                if(player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$newPoster").AsBool && postersUp < 4){
                    PlaceTag(ray.origin + ray.direction * zOffset, ray.direction, trashSpray);
                    if(postersUp < 3){
                        postersUp++;
                        player.hud.PutUpPoster(postersUp);
                        player.hud.EnablePosterTracker(true);
                    }else{
                        postersUp++;
                        
                        
                        player.hud.PutUpPoster(postersUp);
                        player.hud.EnablePosterTracker(false);
                        player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().SetValue("$putUpPoster", true);
                        player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().SetValue("$newPoster", false);
                        StartCoroutine(player.Victory(crash));                            

                    }
                }
                else if(currentSpray == -1){
                    if(player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$poster").AsBool){
                        numSprays += 1;
                    }

                    int randomIndex = (int)Mathf.Floor(UnityEngine.Random.value * numSprays * .99f);
                    if (randomIndex < numActive)
                    {
                        PlaceTag(ray.origin + ray.direction * zOffset, ray.direction, sprays[randomIndex]);
                    }else{
                        PlaceTag(ray.origin + ray.direction * zOffset, ray.direction, trashSpray);
                        player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().SetValue("$putUpPoster", true);
                        player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().SetValue("$newPoster", false);
                    }
                }else if(currentSpray == numSprays){
                    PlaceTag(ray.origin + ray.direction * zOffset, ray.direction, trashSpray);
                    player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().SetValue("$putUpPoster", true);
                    player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().SetValue("$newPoster", false);
                }
                else{
                    PlaceTag(ray.origin + ray.direction * zOffset, ray.direction, sprays[(int)currentSpray]);
                }
                // The first successful tag marks the graffiti tutorial done and starts Victory
                // with pup.
                if(!player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$Graffitied").AsBool){
                    player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().SetValue("$Graffitied", true);
                    player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().SetValue("$justDidGraffitiTutorial", true);
                    StartCoroutine(player.Victory(pup));

                }
                
            TutorialTaskManager.CompleteTask(TutorialTask.Tag);
            return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Projects the decal back along the surface normal from a point zOffset in front of the
    /// surface, at a fixed 3 by 3 size.
    /// </summary>
    void PlaceTag(Vector3 point, Vector3 normal, DecalData decalData)
    {
        DecalSystem.GetDecal(decalData, point, -normal, Vector2.one * 3);
    }


    /// <summary>
    /// Stepping left from random wraps to the last slot, which is the poster slot when $poster is
    /// set. For example, 3 sprays with a poster go -1, 3, 2, 1, 0, -1.
    /// </summary>
    void OnChangeSprayLeft()
    {
        float numActive = player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$ActiveSprays").AsNumber;
        if(numActive > 0){
            if(currentSpray <= -1){
                currentSpray = numActive - 1;
            if(player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$poster").AsBool){
                currentSpray += 1;
            }
            }else{
                currentSpray--;
            }
            setSprayUI(numActive);
            TutorialTaskManager.CompleteTask(TutorialTask.SwitchGraffitiLeft);


        }
    }
    /// <summary>
    /// Stepping right ends at the last spray, or at the poster slot when $poster is set, and then
    /// wraps to random. For example, 3 sprays without a poster go -1, 0, 1, 2, -1.
    /// </summary>
    void OnChangeSprayRight()
    {
        float numActive = player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$ActiveSprays").AsNumber;

        if(numActive > 0){

            if(currentSpray >= numActive){
                currentSpray = -1;
            }else if(!player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$poster").AsBool){
                if(currentSpray == numActive - 1){
                    currentSpray = -1;
                }else{
                currentSpray++;

                }

            }else{
                currentSpray++;

            }
            

            

            setSprayUI(numActive);
            TutorialTaskManager.CompleteTask(TutorialTask.SwitchGraffitiRight);

        }
    }

    /// <summary>
    /// Shows the selected slot's image and restarts the hide timer, so the selector stays visible
    /// for one second after the last change.
    /// </summary>
    void setSprayUI(float numSprays)
    {


        if (currentSpray == -1)
        {
            sprayUI.sprite = randomImage;
        }
        else if (currentSpray == numSprays && player.dialogueRunner.gameObject.GetComponent<Yarn.Unity.InMemoryVariableStorage>().GetValue("$poster").AsBool)
        {
            sprayUI.sprite = trashtexture;
        }
        else
        {
            sprayUI.sprite = textures[(int)currentSpray];
        }
        sprayUI.color = new Vector4(sprayUI.color.r, sprayUI.color.g, sprayUI.color.b, 255);
        StopCoroutine(hide);
        hide = StartCoroutine(HideUI());
        return;
    }

    IEnumerator HideUI()
    {
        yield return new WaitForSeconds(1);
        sprayUI.color = new Vector4(sprayUI.color.r, sprayUI.color.g, sprayUI.color.b, 0);
    }
}
